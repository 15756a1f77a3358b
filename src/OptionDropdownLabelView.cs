/*
 * Shows a dropdown item's label. It is localized through the sheet's label provider when one
 * exists and succeeds; otherwise it is plain text in a fallback target, and only one of the two
 * targets stays enabled.
 */
using Rentetor.Tools.GUI;
using Rentetor.Tools.Localization;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    internal class OptionDropdownLabelView : OptionDropdownItemView
    {
        [SerializeField] private LocalizeStringValueTarget _target;
        [SerializeField] private StringTarget _fallback;
        protected override void SetUp(OptionDropdownSelectable instance)
        {
            // A null instance falls back to the default item value.
            var data = instance?.Item ?? default;
            var sheet = data.Sheet;

            var handler = _target.GetValue();
            // Clears any locale override on the target's current value before the provider fills
            // it.
            handler.OverrideLocale = null;
            var uniqueId = data.UniqueId;

            // If the sheet or provider is missing, uniqueId keeps the item's id; if the provider
            // fails, it holds the provider's fallback output.
            if (sheet.IsNull()
                || !sheet.TryGetValue(out IOptionDropdownLabelProvider provider)
                || !provider.TryComputeLabel(data, ref handler, out uniqueId))
            {
                _target.SafeSetEnabled(false);

                _fallback.SetValue(uniqueId);
                _fallback.SafeSetEnabled(true);
                return;
            }

            _fallback.SafeSetEnabled(false);
            _target.SetValue(handler);
            _target.SafeSetEnabled(true);
        }
    }
}
