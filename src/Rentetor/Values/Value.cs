using System;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools.Values
{
    /// <summary>
    /// An asset holding one value, that tells its listeners when the value changes.
    /// </summary>
    public abstract class Value<T> : RentetorScriptableObject
    {
        [SerializeField] protected T _value;
        [SerializeField] private bool _hasValue;

        private Action _onValueChanged;

        public virtual T GetValue => _value;

        /// <summary>
        /// False until a value is set.
        /// </summary>
        public bool HasValue => _hasValue;

        public void SetValue(T value)
        {
            _value = value;
            _hasValue = true;
            CallOnValueChanged();
        }

        public void Listen(UnityEngine.Object listener, Action callback, bool toggle)
        {
            if (toggle)
                _onValueChanged += callback;
            else
                _onValueChanged -= callback;
        }

        public void CallOnValueChanged() => _onValueChanged?.Invoke();
    }

    public class BoolValue : Value<bool> { }

    public class FloatValue : Value<float> { }

    /// <summary>
    /// An asset holding a list; <see cref="GetValue"/> creates the list on first access.
    /// </summary>
    public class ListValue<T> : Value<List<T>>
    {
        public override List<T> GetValue => _value ??= new List<T>();
    }

    public static class ValueExtensions
    {
        public static T SafeGetValue<T>(this Value<T> value) => value.IsNull() ? default : value.GetValue;

        /// <summary>
        /// An empty list for a missing asset.
        /// </summary>
        public static List<T> SafeGetValue<T>(this ListValue<T> value) => value.IsNull() ? new List<T>() : value.GetValue;

        public static void SafeSet<T>(this Value<T> value, T newValue) => value.Safe()?.SetValue(newValue);

        public static void SafeSetIfValueChanged<T>(this Value<T> value, T newValue)
        {
            if (value.IsNull() || (value.HasValue && value.GetValue.SafeEquals(newValue)))
                return;

            value.SetValue(newValue);
        }

        public static T SafeGetOrDefault<T>(this ValueReference<T> reference) => reference == null ? default : reference.Value;
    }
}
