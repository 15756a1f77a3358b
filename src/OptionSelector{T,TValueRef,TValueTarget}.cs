/*
 * Selector whose default comes from a value reference, and whose applied value is read from and
 * written to a target Value asset.
 */
using Rentetor.Tools.Values;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    abstract class OptionSelector<T, TValueRef, TValueTarget> : OptionSelector<T> where TValueRef : ValueReference<T> where TValueTarget : Value<T>
    {
        // Serialized fields =====================================
        [SerializeField] TValueRef _default;
        [SerializeField] TValueTarget _target;

        // Class implementation ==================================
        public override T GetAppliedValue() => _target.SafeGetValue();
        public override T GetDefaultValue() => _default.SafeGetOrDefault();
        protected override void ApplyValue(T value) => _target.SafeSet(value);
    }
}
