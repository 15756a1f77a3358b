/*
 * Base asset type for option data: OptionData<T> exposes a typed Value, and the two abstract bases
 * return a serialized field, one for any type and one for engine objects.
 */
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [CreateAssetMenu(fileName = "OptionData.data.asset", menuName = "Rentetor/Options/OptionData")]
    public class OptionData : RentetorScriptableObject
    {
    }

    public abstract class OptionData<T> : OptionData
    {
        // Class implementation ==================================
        public abstract T Value { get; }
    }

    // -- Abstract Implementation -------------------------------
    public abstract class OptionDataValue<T> : OptionData<T>
    {
        [SerializeField] T _value;

        public override T Value => _value;
    }

    /// <summary>
    /// Object here is UnityEngine.Object, since the file imports UnityEngine and not System.
    /// </summary>
    public abstract class OptionDataObject<T> : OptionData<T> where T : Object
    {
        [SerializeField] T _object;

        public override T Value => _object;
    }
}
