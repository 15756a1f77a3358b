/*
 * Pushes the sheet's localized label into a string target, passing null when the sheet is null.
 */
using Rentetor.Tools.GUI;
using Rentetor.Tools.Localization;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    internal class OptionLabelView : OptionUiElement
    {
        [SerializeField] private LocalizeStringValueTarget _target;
        protected override void SetUp(OptionSheet instance)
        {
            _target.SafeSetValue(instance.Safe()?.Label);
        }
    }
}
