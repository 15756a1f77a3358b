/*
 * A float dropdown selector whose ids are values written and parsed with the invariant culture, so
 * "0.5" means the same under any system culture. TryComputeLabel parses the id back and passes the
 * number to _valueFormat as a float smart variable.
 */
using Rentetor.Tools.Localization;
using Rentetor.Tools.Values;
using System.Globalization;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Options
{
    internal class OptionFloatDropdownSelector : OptionValueDropdownSelector<float, FloatValueRef, FloatValue>, IOptionDropdownLabelProvider
    {
        [SerializeField] private LocalizedStringHandler _valueFormat;
        [SerializeField] private LocalizeVariableDescription _variable;

        public override bool TryGetValue(string input, out float output)
        {
            // Null, empty or unparsable input gives DefaultValue() and false, so TryComputeLabel
            // then leaves the handler untouched.
            if (input.IsNullOrEmpty() || !float.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out output))
            {
                output = DefaultValue();
                return false;
            }
            return true;
        }

        public override string GetString(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture.NumberFormat);
        }

        public bool TryComputeLabel(SOptionDropdownData data, ref LocalizedStringHandler handler, out string fallback)
        {
            fallback = data.UniqueId;
            if (!TryGetValue(fallback, out float value)) { return false; }
            handler.SetOrCreateVariable<float, FloatVariable>(_variable.SmartKey, value);
            _valueFormat.CopyReferenceTo(handler);
            // The label is used only when the handler is valid after the format is copied;
            // otherwise the caller falls back to the raw id.
            return handler.IsValid();
        }
    }
}
