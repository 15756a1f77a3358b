/*
 * Saveable option that keeps a user's selected value separately from the value currently applied.
 * SavedData holds the selection with a useDefault flag, and the default value stands in for the
 * selection while that flag is set. Serialize and Deserialize store SavedData as JSON, and loading
 * reapplies the result. PerformApply pushes the selection and keeps the previously applied value,
 * which PerformRevert restores.
 */
using System;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    public abstract class OptionSelector : OptionData, ISaveable
    {
        public abstract void Clear();
        public abstract void Deserialize(string json);
        public abstract string Serialize();
    }

    public abstract class OptionSelector<T> : OptionSelector, IOptionApply, IOptionRevert
    {
        // Attributes ============================================
        SavedData _saved;
        /// <summary>
        /// The applied value from just before the last PerformApply that changed something; Clear
        /// resets it to default.
        /// </summary>
        private T _backup;

        // Class implementation ==================================
        public abstract T GetDefaultValue();

        public abstract T GetAppliedValue();

        SavedData Saved => _saved ??= new SavedData();

        /// <summary>
        /// Returns true only when a user selection exists; otherwise value is the default and the
        /// result is false.
        /// </summary>
        public bool TryGetValue(out T value)
        {
            SavedData saved = Saved;
            bool useDefault = saved.useDefault;
            value = useDefault ? GetDefaultValue() : saved.value;
            return !useDefault;
        }

        public bool SetValue(T value)
        {
            SavedData saved = Saved;
            // True when leaving the default state or when the value differs: from default,
            // SetValue(5) returns true, and a second SetValue(5) returns false.
            bool register = saved.useDefault || !saved.value.SafeEquals(value);
            saved.useDefault = false;
            saved.value = value;
            return register;
        }

        public bool ClearValue(out T defaultValue)
        {
            SavedData saved = Saved;
            // True only if a selection existed; saved.value is kept but ignored while useDefault
            // is set.
            bool register = !saved.useDefault;
            saved.useDefault = true;
            defaultValue = GetDefaultValue();
            return register;
        }

        public bool NeedApply(out T selected, out T applied)
        {
            TryGetValue(out selected);
            applied = GetAppliedValue();
            return !selected.SafeEquals(applied);
        }

        protected abstract void ApplyValue(T value);

        /// <summary>
        /// Applies the default every time, whatever ClearValue returns.
        /// </summary>
        public override void Clear()
        {
            _backup = default;
            ClearValue(out T value);
            ApplyValue(value);
        }

        public override string Serialize() => JsonUtility.ToJson(Saved);

        public override void Deserialize(string json)
        {
            SavedData saved = Saved;
            // Fields missing from the JSON keep their current values, since FromJsonOverwrite only
            // writes fields present in the text.
            JsonUtility.FromJsonOverwrite(json, saved);

            TryGetValue(out T value);
            ApplyValue(value);
        }

        public bool PerformApply(OptionSheet _)
        {
            // Apply the value and remember the previous one to revert
            if(!NeedApply(out T value, out T appliedValue))
                return false;

            _backup = appliedValue;
            ApplyValue(value);
            return true;
        }

        public bool PerformRevert(OptionSheet sheet)
        {
            T appliedValue = GetAppliedValue();
            // Worked case: applied 3, select 5, apply gives backup 3 and applied 5; revert then
            // selects 3 and applies, which stores 5 as the backup, so a second revert switches
            // back to 5.
            if(_backup.SafeEquals(appliedValue))
                return false;

            SetValue(_backup);
            return PerformApply(sheet);
        }

        // Object system =========================================
        [Serializable]
        class SavedData
        {
            public T value;
            /// <summary>
            /// Starts true, so a new or cleared selector reports its default.
            /// </summary>
            public bool useDefault = true;
        }
    }
}
