namespace Rentetor.Tools.Options
{
    using System.Collections.Generic;

    /// <summary>
    /// The value lookups of <see cref="OptionSheet"/>: a data item that is a TData gives its Value,
    /// one that is itself a T gives itself; ignored data is skipped and providers are walked.
    /// </summary>
    public partial class OptionSheet
    {
        #region [OptionData<T>] Requests
        /// <summary>
        /// Recursively check if the given <paramref name="value"/> is one of this <see cref="OptionSheet"/>'s data, or one of their values.
        /// </summary>
        public bool Contains<T>(T value)
        {
            foreach (KeyValuePair<T, OptionData> pair in EnumerateValues<T, OptionData<T>>())
            {
                if (EqualityComparer<T>.Default.Equals(pair.Key, value))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Recursively fills the <paramref name="values"/> collection with the values of the <typeparamref name="TData"/>s this <see cref="OptionSheet"/> has.
        /// </summary>
        public void FillValues<T, TData>(ICollection<T> values)
            where TData : OptionData<T>
        {
            foreach (KeyValuePair<T, OptionData> pair in EnumerateValues<T, TData>())
            {
                values.Add(pair.Key);
            }
        }
        /// <summary>
        /// Gets the first value of type <typeparamref name="T"/> and the <typeparamref name="TData"/> that holds it (null when the data is the value itself).
        /// </summary>
        public bool TryGetValue<T, TData>(out T value, out TData data)
            where TData : OptionData<T>
        {
            foreach (KeyValuePair<T, OptionData> pair in EnumerateValues<T, TData>())
            {
                value = pair.Key;
                data = pair.Value as TData;
                return true;
            }
            value = default;
            data = null;
            return false;
        }
        #endregion

        #region Value Lookup Helpers
        /// <summary>
        /// Walks the values of this <see cref="OptionSheet"/>'s data and of their providers, with the data that holds each.
        /// </summary>
        private IEnumerable<KeyValuePair<T, OptionData>> EnumerateValues<T, TData>()
            where TData : OptionData<T>
        {
            foreach (OptionData item in _data)
            {
                if (TryIgnoreData(item))
                    continue;

                if (TryGetItemValue<T, TData>(item, out T value))
                    yield return new KeyValuePair<T, OptionData>(value, item);

                if (item is not IOptionDataProvider provider)
                    continue;

                // The provider already walks its nested providers.
                using (PoolDatas<OptionData>(provider, out List<OptionData> datas))
                {
                    foreach (OptionData data in datas)
                    {
                        if (TryGetItemValue<T, TData>(data, out value))
                            yield return new KeyValuePair<T, OptionData>(value, data);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the Value of a <typeparamref name="TData"/>, or the <paramref name="item"/> itself when it is a <typeparamref name="T"/>; false when it is neither.
        /// </summary>
        private static bool TryGetItemValue<T, TData>(OptionData item, out T value)
            where TData : OptionData<T>
        {
            if (item is TData data)
            {
                value = ((OptionData<T>)data).Value;
                return true;
            }
            if (item is T self)
            {
                value = self;
                return true;
            }
            value = default;
            return false;
        }
        #endregion
    }
}
