/*
 * Selector entry that pairs a dropdown selectable with the OptionDropdownItemUI showing it.
 */
namespace Rentetor.Tools.Options 
{    
    using  Rentetor.Tools.GUI;
    using Sirenix.OdinInspector;
    using UnityEngine;

    internal class OptionDropdownItemsSelectorItem : SelectorItem <OptionDropdownSelectable, OptionDropdownItemUI>
    {
    }
}
