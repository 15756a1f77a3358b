namespace Rentetor.Tools.Options 
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Rentetor.Tools.Extensions;
    using Rentetor.Tools.GUI;
    using Rentetor.Tools.Localization;

    using Sirenix.OdinInspector;

    /// <summary>
    /// <inheritdoc/>
    /// <br/>
    /// Contains a list of <see cref="OptionData"/> that represent all the options that need to be displayed on a single [page / screen].
    /// It also has a custom <see cref="ISaveable"/> behaviour that allows it to serialize/deserialize its data.
    /// </summary>
    /// <seealso cref="IUniqueId"/>
    /// <seealso cref="OptionData{T}"/>
    /// <seealso cref="ISaveable"/>
    [CreateAssetMenu(menuName = MenuName + nameof(OptionSheet), fileName = nameof(OptionSheet) + ".option.asset")]
    public partial class OptionSheet : OptionData<OptionSheet>, IUniqueId, ILockableUpdateable, IUpdateable, IUpdateable<Action>, ISaveable, IOptionIgnoreData
    {
        /// <summary>
        /// Root menu path for the Options assets.
        /// </summary>
        public const string MenuName = "Rentetor/Options/";

        #region Save/Load Boilerplates
        /// <summary>
        /// A boilerplate class for containing the correct save structure for a whole <see cref="OptionSheet"/>
        /// </summary>
        [Serializable]
        private class SavedData
        {
            [SerializeField]
            public List<EntrySavedData> Entries = new List<EntrySavedData>();

            public void Clear() => Entries.Clear();
            public bool IsEmpty() => Entries.IsNullOrEmpty();
        }
        /// <summary>
        /// A boilerplate class for containing the correct save structure for a single element (<see cref="ISaveable"/>) within this <see cref="OptionSheet"/>
        /// </summary>
        [Serializable]
        private class EntrySavedData : IUniqueId
        {
            // ## Properties -------- //

            /// <inheritdoc/>
            public string UniqueId => EntryId;

            // ## Save/Load -------- //

            [SerializeField]
            public string EntryId;
            [SerializeField]
            public string Json;
        }
        /// <summary>
        /// The cached memory object containing all relevant save data for this <see cref="OptionSheet"/>
        /// </summary>
        private SavedData _saved = null;
        /// <summary>
        /// The cached memory object containing all relevant save data for this <see cref="OptionSheet"/>
        /// </summary>
        private SavedData Saved
        {
            get
            {
                // Created on first access, so a sheet that has never been saved or loaded still
                // has an empty container to fill.
                return _saved ??= new SavedData();
            }
        }


        #region Serialization
        /// <inheritdoc/>
        public void Clear()
        {
            // The cached container is emptied rather than replaced, so every saveable child finds
            // no entry and falls back to its own Clear in ImportSave.
            SavedData data = Saved;
            data.Clear();

            ImportSave(data);
            // A value without an id cannot be stored per entry, so it is cleared directly here
            // instead of through ImportSave.
            if (TryGetValue(out ISaveable item))
            {
                if (item is not IUniqueId)
                    item.Clear();
            }

            // Listeners are notified once, after all entries have been reset.
            CallUpdateCallback();
        }
        /// <inheritdoc/>
        public string Serialize()
        {
            SavedData data = Saved;
            // ExportSave rebuilds the entry list from scratch, so stale entries from an earlier
            // save never leak into the output.
            ExportSave(data);
            if (data.IsEmpty()) 
            {
                // With no id-based entries, the sheet falls back to the first saveable value it
                // holds when that value has no id, as Deserialize reads it; else the result is an
                // empty string.
                if (TryGetValue(out ISaveable item) && item is not IUniqueId)
                {
                    return item.Serialize();
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                // Entries whose Serialize returned null or whitespace were skipped during export,
                // so they are absent from this JSON.
                return JsonUtility.ToJson(data);
            }
        }
        /// <inheritdoc/>
        public void Deserialize(string json)
        {
            SavedData data = Saved;
            // Cleared first so FromJsonOverwrite does not merge new entries onto ones left from a
            // previous load.
            data.Clear();

            // A saveable value without an id takes the whole JSON for itself; id-based children
            // are only cleared, through an empty import.
            if (TryGetValue(out ISaveable item) && item is not IUniqueId)
            {
                ImportSave(data);
                item.Deserialize(json);
                CallUpdateCallback();
                return;
            }
            // Overwrites the cached container in place; if the JSON has no entry list, the
            // container stays empty and every child is cleared.
            JsonUtility.FromJsonOverwrite(json, data);
            ImportSave(data);

            CallUpdateCallback();
        }     
        /// <summary>
        /// Applies the states stored in the <paramref name="saved"/> object to all the <see cref="ISaveable"/> datas, identified by their <see cref="UniqueId"/>s.
        /// </summary>
        /// <param name="saved"></param>
        private void ImportSave(SavedData saved)
        {
            List<EntrySavedData> datas = saved.Entries;
            // Only direct children are visited here; nested providers are not walked during save
            // or load.
            foreach (OptionData item in _data)
            {
                if (item is not ISaveable saveable)
                    continue;

                if (item is not IUniqueId uId)
                    continue;

                // Ignored entries are neither cleared nor loaded, so they keep whatever state they
                // already had.
                if (TryIgnoreData(item))
                    continue;

                // A child with no stored entry is reset to its default instead of keeping a stale
                // value.
                if (!datas.TryGetMatchUniqueId(uId.UniqueId, out EntrySavedData savedData))
                {
                    saveable.Clear();
                    continue;
                }

                saveable.Deserialize(savedData.Json);
            }
        }
        /// <summary>
        /// Fills the <paramref name="saved"/> object with the relevant states of all the <see cref="ISaveable"/> views, identified by their <see cref="UniqueId"/>s.
        /// </summary>
        /// <param name="saved"></param>
        private void ExportSave(SavedData saved)
        {
            saved.Clear();
            List<EntrySavedData> datas = saved.Entries;
            foreach (OptionData item in _data)
            {
                if (item is not ISaveable saveable)
                    continue;

                if (item is not IUniqueId uId)
                    continue;

                if (TryIgnoreData(item))
                    continue;

                string json = saveable.Serialize();
                // Empty output is skipped, so an id missing from the save means "use the default"
                // on the next import.
                if (json.IsNullOrWhitespace()) // Do not save if there are no data
                    continue;

                EntrySavedData entry = new EntrySavedData()
                {
                    EntryId = uId.UniqueId,
                    Json = json,
                };

                datas.Add(entry);
            }
        }
        #endregion Serialization
        #endregion Save/Load Boilerplates

        #region UI Elements - See OptionData.cs
        /// <summary>
        /// Gets the name for displaying this <see cref="OptionSheet"/> to users.
        /// <br/>
        /// Should be unique, but not guaranteed in order to allow "aliasing" under different UIs (having 2 <see cref="OptionSheet"/> have the same <see cref="Label"/>)
        /// </summary>
        /// <seealso cref="LocalizedStringHandler"/>
        public LocalizedStringHandler Label => _label;
        /// <summary> A Sheet returns itself as its value. </summary>
        public override OptionSheet Value => this;
        #endregion UI Elements - See <see cref="OptionData"/>

        #region Serialization
        [SerializeField]
        private LocalizedStringHandler _label = null;
        [SerializeField]
        private List<OptionData> _data = null;
        /// <inheritdoc/>
        public string UniqueId => name;
        #endregion Serialization

        #region [OptionData] Requests
        /// <summary>
        /// Recursively fills the <paramref name="datas"/> collection with the <see cref="OptionData"/>s this <see cref="OptionSheet"/> has.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="datas"></param>
        public void FillDatas<T>(ICollection<T> datas)
            where T : OptionData
        {
            // Each item is added if it matches T and is also walked if it is a provider, so a
            // provider that is itself a T shows up alongside its children.
            foreach (OptionData item in _data)
            {
                if (TryIgnoreData(item))
                    continue;

                if (item is T typedItem)
                {
                    datas.Add(typedItem);
                }

                if (item is IOptionDataProvider provider)
                {
                    FillDatas<T>(provider, datas);
                }
            }
        }
        /// <summary>
        /// Recursively fills the <paramref name="datas"/> collection with the <see cref="OptionData{T}"/>s this <see cref="OptionSheet"/> has.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="datas"></param>
        public PoolableList<T> PoolDatas<T>(out List<T> datas)
            where T : OptionData
        {
            // The caller owns the returned pool and must dispose it to give the list back.
            PoolableList<T> pool = PoolableList<T>.Pool(out datas);
            FillDatas(datas);
            return pool;
        }

        /// <inheritdoc cref="IOptionDataProvider.TryGetData{T}(out T)"/>
        /// <remarks>
        /// This will loop through all of the <see cref="OptionData"/>s, whether they're direct children of this <see cref="OptionSheet"/> or nested within a hierarchy of <see cref="IOptionDataProvider"/>s
        /// </remarks>
        public bool TryGetData<T>(out T data)
            where T : OptionData
        {
            // The pooled list is returned when the using block ends, so only the found item may
            // escape it.
            using (PoolDatas(out List<OptionData> datas))
            {
                return datas.TryGetFirstOfType(out data);
            }
        }
        /// <summary>
        /// Recursively check if the given <paramref name="data"/> is within this <see cref="OptionSheet"/>
        /// </summary>
        /// <returns></returns>
        public bool Contains(OptionData data)
        {
            if (TryIgnoreData(data))
                return false;

            // Ignored data is reported as absent even if the sheet holds it.
            return Contains<OptionData>(data); 
        }
        #endregion

        #region [OptionData<T>] Requests
        /// <inheritdoc cref="PoolValues{T, TData}(out List{T})"/>
        public void FillValues<T>(ICollection<T> values)
               => FillValues<T, OptionData<T>>(values);
        /// <summary>
        /// Recursively fills the <paramref name="values"/> collection with values from the <see cref="OptionData{T}"/>s this <see cref="OptionSheet"/> has.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="values"></param>
        public PoolableList<T> PoolValues<T>(out List<T> values)
            => PoolValues<T, OptionData<T>>(out values);
        /// <summary>
        /// Recursively fills the <paramref name="values"/> collection with values from the <see cref="OptionData{T}"/>s this <see cref="OptionSheet"/> has.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TData"></typeparam>
        /// <param name="values"></param>
        public PoolableList<T> PoolValues<T, TData>(out List<T> values)
            where TData : OptionData<T>
        {
            // The caller must dispose the returned pool; values from data whose Value is null are
            // dropped on the provider path.
            PoolableList<T> pool = PoolableList<T>.Pool(out values);
            FillValues<T, TData>(values);
            return pool;
        }
        /// <inheritdoc cref="IOptionDataProvider{T}.TryGetValue{TData}(out T, out TData)"/>
        /// <remarks>
        /// This will loop through all of the <see cref="OptionData{T}"/>s, whether they're direct children of this <see cref="OptionSheet"/> or nested within a hierarchy of <see cref="IOptionDataProvider"/>s
        /// </remarks>
        public bool TryGetValue<T>(out T value)
        {
            // Returns the first match across the whole flattened hierarchy; the data object that
            // matched is discarded.
            return TryGetValue<T, OptionData<T>>(out value, out _);
        }
        #endregion

        #region [IOptionDataProvider] Requests
        /// <summary>
        /// Fills the <paramref name="values"/> collection with the values of the <typeparamref name="TData"/>s the <paramref name="provider"/> has.
        /// </summary>
        private void FillValues<T, TData>(IOptionDataProvider provider, ICollection<T> values)
            where TData : OptionData<T>
        {
            using (PoolValues<T, TData>(provider, out List<T> pooled))
            {
                foreach (T item in pooled)
                {
                    values.Add(item);
                }
            }
        }
        /// <summary>
        /// Fills the <paramref name="values"/> collection with the <typeparamref name="T"/>s the <paramref name="provider"/> has.
        /// </summary>
        private void FillDatas<T>(IOptionDataProvider provider, ICollection<T> values)
            where T : OptionData
        {
            using (PoolDatas<T>(provider, out List<T> pooled))
            {
                foreach (T item in pooled)
                {
                    values.Add(item);
                }
            }
        }
        /// <summary>
        /// Pools the non-null values of the <typeparamref name="TData"/>s the <paramref name="provider"/> has.
        /// </summary>
        private PoolableList<T> PoolValues<T, TData>(IOptionDataProvider provider, out List<T> values)
            where TData : OptionData<T>
        {
            PoolableList<T> pool = PoolableList<T>.Pool(out values);
            using (PoolDatas<TData>(provider, out List<TData> datas))
            {
                foreach (TData data in datas)
                {
                    // The cast goes through the base type so that Value resolves to
                    // OptionData<T>.Value, whatever TData overrides.
                    T value = ((OptionData<T>)data).Value;
                    if (value != null)
                    {
                        values.Add(value);
                    }
                }
            }
            return pool;
        }
        /// <summary>
        /// Pools the <typeparamref name="T"/>s the <paramref name="provider"/> has, without the ones ignored by this <see cref="OptionSheet"/>.
        /// </summary>
        private PoolableList<T> PoolDatas<T>(IOptionDataProvider provider, out List<T> datas)
            where T : OptionData
        {
            PoolableList<T> pool = PoolableList<T>.Pool(out datas);
            // A null provider yields an empty list instead of throwing.
            if (provider != null)
            {
                provider.FillDatas<T>(datas);
            }

            // Iterates backwards so that RemoveAt does not shift indices that have not been
            // checked yet.
            for (int i = datas.Count - 1; i >= 0; i--)
            {
                if (TryIgnoreData(datas[i]))
                {
                    datas.RemoveAt(i);
                }
            }
            return pool;
        }
        #endregion

        #region ILockableUpdateable Implementation
        private Action _onUpdatedCallback = null;
        public void RegisterUpdateCallback(Action callback, bool toggle)
        {
            if (toggle)
                _onUpdatedCallback += callback;
            else
                _onUpdatedCallback -= callback;
        }
        /// <summary>
        /// The public call goes through the lock helper, which may postpone the notification; the
        /// explicit interface member below performs the actual invoke.
        /// </summary>
        public void CallUpdateCallback() => this.TryCallUpdateCallbackOrDelay();
        void ILockableUpdateable.CallUpdateCallback() => _onUpdatedCallback?.Invoke();
        #endregion  ILockableUpdateable Implementation 

        #region IOptionIgnoreParent Implementation
        public bool TryIgnore(OptionSheet parent)
        {
            // A sheet is hidden when any ignore rule found among its own values asks to ignore it.
            using (PoolableList<IOptionIgnoreParent>.Pool(out var pool))
            {
                FillValues(pool);
                foreach (var item in pool)
                {
                    if(item.TryIgnore(this))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private bool TryIgnoreData(OptionData item)
        {
            // The sheet passes itself, so an ignore rule can decide per sheet.
            if (item is IOptionIgnoreData ignoreData && ignoreData.TryIgnore(this))
                return true;

            return false;
        }
        #endregion
    }
}
