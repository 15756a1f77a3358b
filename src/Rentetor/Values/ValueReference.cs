/*
 * A serializable field reads either an inline constant or the value of a shared Value asset,
 * chosen by a flag that starts on the constant; the typed subclasses close the generic type for
 * each kind of value.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.Values
{
    /// <summary>
    /// Either a constant or the value of a <see cref="Value{T}"/> asset.
    /// </summary>
    [Serializable]
    public class ValueReference<T>
    {
        [SerializeField] private bool _useConstant = true;
        [SerializeField] private T _constant;
        [SerializeField] private Value<T> _variable;

        public ValueReference() { }

        /// <summary>
        /// _useConstant keeps its default of true, so Value returns this constant.
        /// </summary>
        public ValueReference(T constant)
        {
            _constant = constant;
        }

        /// <summary>
        /// With the flag off, a missing or destroyed asset yields default, for example 0 for a
        /// FloatValueRef.
        /// </summary>
        public T Value => _useConstant ? _constant : _variable.SafeGetValue();

        /// <summary>
        /// A null reference converts to default instead of throwing.
        /// </summary>
        public static implicit operator T(ValueReference<T> reference) => reference.SafeGetOrDefault();
    }

    [Serializable]
    public class BoolValueRef : ValueReference<bool>
    {
        public BoolValueRef() { }
        public BoolValueRef(bool constant) : base(constant) { }
    }

    [Serializable]
    public class FloatValueRef : ValueReference<float>
    {
        public FloatValueRef() { }
        public FloatValueRef(float constant) : base(constant) { }
    }

    [Serializable]
    public class IntValueRef : ValueReference<int>
    {
        public IntValueRef() { }
        public IntValueRef(int constant) : base(constant) { }
    }

    [Serializable]
    public class Vector2ValueRef : ValueReference<Vector2>
    {
        public Vector2ValueRef() { }
        public Vector2ValueRef(Vector2 constant) : base(constant) { }
    }
}
