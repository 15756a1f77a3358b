/*
 * Reference asset holding an OptionDropdownSelectable, created from the options menu; its default
 * file name uses the selectable's type name.
 */
namespace Rentetor.Tools.Options
{
    using Rentetor.Tools.References;
    using UnityEngine;

    [CreateAssetMenu(menuName = OptionSheet.MenuName + nameof(OptionDropdownSelectableReference), fileName = nameof(OptionDropdownSelectable) + ".reference.asset")]
    internal class OptionDropdownSelectableReference : Reference<OptionDropdownSelectable>
    {
    }
}
