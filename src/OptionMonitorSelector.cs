/*
 * A monitor option that moves the main window between displays. Ids are built from each display's
 * index in the current layout and its name through _idFormat, for example "[1] \"Display 2\"".
 * Infos and Displays re-query the layout on every access, so ids follow the connected displays and
 * can shift when displays are added or removed. As with the fullscreen mode, nothing is saved and
 * Deserialize syncs to the window's current display. ApplyValue starts the move and keeps a
 * coroutine waiting on it, which TryGetAsync exposes while it runs.
 */
using Rentetor.Helpers.Coroutines;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    internal class OptionMonitorSelector : OptionDropdownSelector<DisplayInfo>, IOptionDropdownProvider, IOptionActionAsync
    {
        /// <summary>
        /// {0} receives the layout index and {1} the display name.
        /// </summary>
        [SerializeField] private string _idFormat = "[{0}] \"{1}\"";

        private List<DisplayInfo> _infos;
        /// <summary>
        /// The same list is reused but refilled from Screen.GetDisplayLayout on each read.
        /// </summary>
        public List<DisplayInfo> Infos
        {
            get
            {
                if(_infos is null)
                {
                    _infos = new List<DisplayInfo>();
                }
                Screen.GetDisplayLayout(_infos);
                return _infos;
            }
        }
        private Dictionary<string, DisplayInfo> _displays;
        /// <summary>
        /// Cleared and rebuilt on each read. Keys stay distinct only while the format includes the
        /// index {0}; without it, two displays with the same name throw on Add.
        /// </summary>
        public Dictionary<string, DisplayInfo> Displays
        {
            get
            {
                if (_displays is null)
                {
                    _displays = new Dictionary<string, DisplayInfo>();
                }
                else
                {
                    _displays.Clear();
                }
                // Both the loop test and the element access read Infos, and each read queries the
                // layout again.
                for (int i = 0; i < Infos.Count; i++)
                {
                    DisplayInfo display = Infos[i];
                    string key = string.Format(_idFormat, i, display.name);
                    _displays.Add(key, display);
                }
                return _displays;
            }
        }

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
            return GetString(Screen.mainWindowDisplayInfo);
        }

        public override bool TryGetValue(string input, out DisplayInfo output)
        {
            // An empty or unknown id yields the main window's display and false.
            if (input.IsNullOrEmpty() || !Displays.TryGetValue(input, out output)) {
                output = Screen.mainWindowDisplayInfo;
                return false;
            }
            return true;
        }

        public override string GetString(DisplayInfo value)
        {
            // When the display is no longer in the layout, this falls back to the main window's
            // display, or to no id when that display is also missing.
            if (Displays.TryGetKeyWithValue(value, out string key)) {
                return key;
            }
            return GetDefaultValue();
        }

        public override string GetDefaultValue()
        {
            // Returns an empty id when the main window's display is not in the current layout.
            return Displays.TryGetKeyWithValue(Screen.mainWindowDisplayInfo, out string key) ? key : string.Empty;
        }

        public bool TryFillOptions(SOptionDropdownData baseData, ICollection<SOptionDropdownData> options)
        {
            foreach (KeyValuePair<string, DisplayInfo> display in Displays)
            {
                options.Add(baseData.CreateNewId(display.Key));
            }
            return options.Count > 0;
        }

        public override void ApplyValue(DisplayInfo value)
        {
            // The window is already on that display, so no move is started.
            if (value.Equals(Screen.mainWindowDisplayInfo)) { return; }
            // Any earlier wait is stopped first, so only one move is tracked at a time.
            _wait.SafeStopIfRunning();
            AsyncOperation operation = Screen.MoveMainWindowTo(ref value, Vector2Int.zero);
            // A move that completes immediately starts no wait coroutine.
            if (operation.isDone) {
                return;
            }
            _wait = CoroutineHelper.StartCoroutine(WaitForAsyncOperation(operation));
        }

        private WaitForRentetorCoroutine _wait = null;

        private IEnumerator WaitForAsyncOperation(AsyncOperation operation)
        {
            while (!operation.isDone) { yield return null; }
        }

        public bool TryGetAsync(out IEnumerator asyncRoutine)
        {
            asyncRoutine = _wait;
            // Reports a routine only while the wait coroutine exists and has not stopped.
            return !CoroutineHelper.IsNullOrStopped(_wait);
        }
    }
}
