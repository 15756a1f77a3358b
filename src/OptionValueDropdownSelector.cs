/*
 * A base for dropdowns whose choices are serialized value references and whose chosen value is
 * written into Value targets. The applied value comes from the first target that has a value, and
 * reading it also pushes that value into every target so they agree. Ids come from GetString,
 * which is ToString here and is overridden by subclasses such as the invariant-culture float
 * selector.
 */
using Rentetor.Tools.Values;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    internal abstract class OptionValueDropdownSelector<T, TValueIn, TValueOut> : OptionDropdownSelector<T>, IOptionDropdownProvider
        where TValueIn : ValueReference<T>
        where TValueOut : Value<T>
    {
        [SerializeField] private TValueIn _default;
        [SerializeField] private List<TValueIn> _values;
        [SerializeField] private List<TValueOut> _targets;

        public override string GetAppliedValue()
        {
            // When no target has a value, the default id is returned and nothing is written.
            if(!TryGetValueFromTarget(out T value))
            {
                return GetDefaultValue();
            }
            foreach (TValueOut target in _targets)
            {
                // A target is written only when its value differs, so reading the applied value
                // does not touch targets that already agree.
                target.SafeSetIfValueChanged(value);
            }
            return GetString(value);
        }

        private bool TryGetValueFromTarget(out T value)
        {
            foreach (TValueOut target in _targets)
            {
                if(target.HasValue)
                {
                    value = target.SafeGetValue();
                    return true;
                }
            }
            value = default;
            return false;
        }

        public override void ApplyValue(T value)
        {
            foreach (TValueOut target in _targets)
            {
                target.SafeSetIfValueChanged(value);
            }
        }

        public override string GetString(T value)
        {
            return value.ToString();
        }

        public override string GetDefaultValue()
        {
            return GetString(DefaultValue());
        }

        /// <summary>
        /// Subclasses use this as the result for unparsable input.
        /// </summary>
        public virtual T DefaultValue()
        {
            return _default.SafeGetOrDefault();
        }

        public bool TryFillOptions(SOptionDropdownData baseData, ICollection<SOptionDropdownData> options)
        {
            foreach (TValueIn value in _values)
            {
                // Each reference adds one id, so two references with equal values produce
                // duplicate entries.
                options.Add(baseData.CreateNewId(GetString(value.SafeGetOrDefault())));
            }
            return options.Count > 0;
        }
    }
}
