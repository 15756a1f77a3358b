/*
 * A fullscreen-mode option that is read from and applied to the Screen rather than saved:
 * Serialize writes nothing and Deserialize adopts the current mode. Ids are the enum names of the
 * modes listed in _modes, mapped once by Values. Applying a mode starts an asynchronous change
 * through ScreenResolutionUtility, whose running routine TryGetAsync hands back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    internal class OptionFullScreenModeSelector : OptionDropdownSelector<FullScreenMode>, IOptionDropdownProvider, IOptionActionAsync
    {
        [SerializeField] private List<FullScreenMode> _modes;

        private Dictionary<string, FullScreenMode> _values;
        /// <summary>
        /// Built on first access and never rebuilt, so later edits to _modes are not seen, and a
        /// mode listed twice throws on Add.
        /// </summary>
        public Dictionary<string, FullScreenMode> Values
        {
            get
            {
                if (_values is null)
                {
                    _values = new Dictionary<string, FullScreenMode>();
                    foreach (FullScreenMode mode in _modes)
                    {
                        _values.Add(mode.ToString(), mode);
                    }
                }
                return _values;
            }
        }

        /// <summary>
        /// The stored json is ignored, and the selection is synced to the window's current mode.
        /// </summary>
        public override void Deserialize(string json)
        {
            SetValue(GetAppliedValue());
        }

        public override string Serialize()
        {
            return string.Empty;
        }

        public override string GetAppliedValue()
        {
            return GetString(Screen.fullScreenMode);
        }

        public override bool TryGetValue(string input, out FullScreenMode output)
        {
            // An empty or unknown id resolves to the current mode and still returns true, so
            // applying it changes nothing.
            if (input.IsNullOrEmpty() || !Values.TryGetValue(input, out output))
            {
                output = Screen.fullScreenMode;
                return true;
            }
            return true;
        }

        public override string GetString(FullScreenMode value)
        {
            return value.ToString();
        }

        public override void ApplyValue(FullScreenMode value)
        {
            // Re-applying the mode the screen already has is skipped.
            if (value == Screen.fullScreenMode) { return; }
            ScreenResolutionUtility.SetFullScreenModeAsync(value);
        }

        public override string GetDefaultValue()
        {
            return GetString(Screen.fullScreenMode);
        }

        public bool TryFillOptions(SOptionDropdownData baseData, ICollection<SOptionDropdownData> options)
        {
            foreach (KeyValuePair<string, FullScreenMode> mode in Values)
            {
                options.Add(baseData.CreateNewId(mode.Key));
            }
            // The count covers the whole collection, including any entries added before this call.
            return options.Count > 0;
        }

        public bool TryGetAsync(out IEnumerator asyncRoutine)
        {
            return ScreenResolutionUtility.TryGetApplyRoutine(out asyncRoutine);
        }
    }
}
