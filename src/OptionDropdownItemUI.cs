/*
 * Selectable UI that binds dropdown items, their reference asset type and their view type
 * together.
 */
namespace Rentetor.Tools.Options 
{    
    using  Rentetor.Tools.GUI;
    using Sirenix.OdinInspector;
    using UnityEngine;

    internal class OptionDropdownItemUI : SelectableUI<OptionDropdownSelectable, OptionDropdownSelectableReference, OptionDropdownItemView>
    {
    }
}
