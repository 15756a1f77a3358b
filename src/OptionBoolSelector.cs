/*
 * Bool option selector asset, created from the options asset menu, that stores its value through
 * BoolValueRef and BoolValue.
 */
namespace Rentetor.Tools.Options
{
    using Rentetor.Tools.Values;
    using Sirenix.OdinInspector;

    using UnityEngine;
    [CreateAssetMenu(menuName = OptionSheet.MenuName + nameof(OptionBoolSelector), fileName = nameof(OptionBoolSelector) + ".option.bool.asset")]
    internal class OptionBoolSelector : OptionSelector<bool, BoolValueRef, Values.BoolValue>
    {

    }
}
