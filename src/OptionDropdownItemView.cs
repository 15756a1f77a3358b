/*
 * Abstract base for views that each display one OptionDropdownSelectable, set up by subclasses.
 */
namespace Rentetor.Tools.Options
{
    using Rentetor.Tools.GUI;
    using Rentetor.Tools.Localization;
    using Rentetor.Tools.ValueTarget;

    using UnityEngine;
    using UnityEngine.Localization;

    internal abstract class OptionDropdownItemView : SelectableUiElement<OptionDropdownSelectable> 
    {

    }
}
