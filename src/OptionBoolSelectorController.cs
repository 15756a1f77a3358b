/*
 * Drives a boolean option from a UI control. A getter reports the control's state back through the
 * base controller's change callback, and each selected value is pushed to a bool target for
 * display.
 */
namespace Rentetor.Tools.Options
{
    using Rentetor.Tools.ValueTarget;
    using Sirenix.OdinInspector;
    using UnityEngine;

    using UnityEngine.Events;

    internal class OptionBoolSelectorController : OptionSelectorController<bool>
    {
        #region Registrables
        protected override void Register(bool toggle)
        {
            _getter.Register(this, OnSelectedValueChangeCallback, toggle);
        }
        /// <summary>
        /// Reads the live state from the getter and ignores selectorValue; false is the fallback
        /// handed to SafeGetValue.
        /// </summary>
        protected override bool GetSelectedValue(bool selectorValue)
        {
            return _getter.SafeGetValue(false);
        }
        #endregion

        #region Update GUI
        protected override void OnSelectValue(OptionSelector<bool> selector, bool value)
        {
            UpdateView(value);
        }

        protected override void UpdateView(bool value)
        {
            _target.SafeSetValue(value);
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Receives the value to display, while _getter supplies the state the user changed.
        /// </summary>
        [SerializeField]
        private BoolTarget _target = null;
        [SerializeField]
        private BoolTargetGetter _getter = null;
        #endregion
    }
}
