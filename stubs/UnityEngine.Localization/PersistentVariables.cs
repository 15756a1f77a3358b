// Stands in for Unity's Localization package, namespace UnityEngine.Localization.SmartFormat.PersistentVariables:
// typed variables a LocalizedString puts into its text.
using System;

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    public interface IVariable
    {
        object GetSourceValue();
    }

    [Serializable]
    public class Variable<T> : IVariable
    {
        [SerializeField] private T m_Value;
        public T Value { get => m_Value; set => m_Value = value; }
        public object GetSourceValue() => Value;
    }

    [Serializable] public class StringVariable : Variable<string> { }
    [Serializable] public class FloatVariable : Variable<float> { }
    [Serializable] public class DoubleVariable : Variable<double> { }
}
