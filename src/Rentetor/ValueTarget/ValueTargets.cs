using System;
using Rentetor.Tools.Localization;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    /// <summary>
    /// The UI's view of a value: it holds what it shows, and is shown while enabled.
    /// </summary>
    public abstract class ValueTarget<T> : MonoBehaviour
    {
        [SerializeField] protected T _value;

        public virtual T GetValue() => _value;

        public void SetValue(T value) => _value = value;
    }

    public class BoolTarget : ValueTarget<bool> { }
    public class FloatTarget : ValueTarget<float> { }
    public class IntTarget : ValueTarget<int> { }
    public class Vector2Target : ValueTarget<Vector2> { }
    public class StringTarget : ValueTarget<string> { }

    /// <summary>
    /// Shows a localized string; it always holds a handler to fill.
    /// </summary>
    public class LocalizeStringValueTarget : ValueTarget<LocalizedStringHandler>
    {
        public override LocalizedStringHandler GetValue() => _value ??= new LocalizedStringHandler();
    }

    /// <summary>
    /// The UI's input for a value: the user's change of it notifies the registered callbacks. A
    /// target on the same GameObject is the same control, so the getter reads what it shows.
    /// </summary>
    public abstract class TargetGetter<T> : MonoBehaviour
    {
        [SerializeField] private T _value;

        private Action<T> _onValueChanged;

        private ValueTarget<T> Shown => GetComponent<ValueTarget<T>>();

        public T GetValue()
        {
            ValueTarget<T> shown = Shown;
            return shown.IsNull() ? _value : shown.GetValue();
        }

        /// <summary>
        /// The user's change, as the UI control reports it; the control shows it at once.
        /// </summary>
        public void SetValue(T value)
        {
            _value = value;
            Shown.SafeSetValue(value);
            _onValueChanged?.Invoke(value);
        }

        public void Register(UnityEngine.Object listener, Action<T> callback, bool toggle)
        {
            if (toggle)
                _onValueChanged += callback;
            else
                _onValueChanged -= callback;
        }
    }

    public class BoolTargetGetter : TargetGetter<bool> { }
    public class FloatTargetGetter : TargetGetter<float> { }

    public static class ValueTargetExtensions
    {
        public static void SafeSetValue<T>(this ValueTarget<T> target, T value) => target.Safe()?.SetValue(value);

        public static void SafeSetEnabled(this Behaviour behaviour, bool enabled)
        {
            if (behaviour.IsNotNull())
                behaviour.enabled = enabled;
        }

        public static T SafeGetValue<T>(this TargetGetter<T> getter, T fallback = default) => getter.IsNull() ? fallback : getter.GetValue();
    }
}
