/*
 * Dropdown item view that writes the item's display name into a string target.
 */
namespace Rentetor.Tools.Options
{
    using Rentetor.Tools.ValueTarget;

    internal class OptionDropdownItemDisplayNameView : OptionDropdownItemView
    {
        #region Serialization
        [UnityEngine.SerializeField]
        private StringTarget _target = null; 
        #endregion
        #region SelectableUiElement
        protected override void SetUp(OptionDropdownSelectable instance)
        {
            // A null instance passes null to the target.
            _target.SafeSetValue(instance?.DisplayName);
        } 
        #endregion
    }
}
