/*
 * Offers screen resolutions as a dropdown option and applies the chosen one asynchronously.
 * FillValidResolutions builds the candidate list, and the fullscreen mode decides how. Outside
 * exclusive fullscreen it filters the configured resolutions against the display size; in
 * exclusive fullscreen it filters the monitor's modes by ratio range, configured heights and
 * configured list. Values maps each UniqueId string to a resolution so dropdown strings can be
 * turned back into SResolution. The current screen size, not a saved string, is the applied value.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Rentetor.Tools.Options
{
    internal class OptionResolutionSelector : OptionDropdownSelector<SResolution>, IOptionDropdownProvider, IOptionActionAsync
    {
        [SerializeField]
        private SResolution _default = new SResolution() { Width = 1920, Height = 1080 };

        /// <summary>
        /// Allowed width/height ratio, inclusive on both ends; the default spans 16/21 (about 0.76)
        /// to 21/9 (about 2.33).
        /// </summary>
        [SerializeField]
        private Vector2 _ratioRange = new Vector2((float)16 / 21, (float)21 / 9);

        /// <summary>
        /// When set in exclusive fullscreen, monitor modes are kept only if their height matches
        /// one of the configured resolutions.
        /// </summary>
        [SerializeField]
        private bool _useValidHeightOnly = false;

        [SerializeField]
        private List<SResolution> _validResolutions = new List<SResolution>();

        [SerializeField]
        private int _maxItems = 16;

        private Dictionary<string, SResolution> _values = null;
        private HashSet<int> _validHeight = null;
        private List<SResolution> _debugProposedRes = null;

        /// <summary>
        /// Built lazily on first access: configured resolutions first, then the monitor's modes,
        /// keyed by UniqueId. On a duplicate id the first entry wins. ClearCache forces a rebuild.
        /// </summary>
        public Dictionary<string, SResolution> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, SResolution>();
                    foreach (SResolution val in _validResolutions)
                    {
                        string id = val.UniqueId;
                        if (!_values.ContainsKey(id))
                        {
                            _values.Add(id, val);
                        }
                    }

                    foreach (Resolution res in Screen.resolutions)
                    {
                        SResolution val = res;
                        string id = val.UniqueId;
                        if (!_values.ContainsKey(id))
                        {
                            _values.Add(id, val);
                        }
                    }
                }
                return _values;
            }
        }

        /// <summary>
        /// Heights of the configured resolutions, built once and reset by ClearCache.
        /// </summary>
        private HashSet<int> ValidHeight
        {
            get
            {
                if (_validHeight == null)
                {
                    _validHeight = new HashSet<int>();
                    foreach (SResolution val in _validResolutions)
                    {
                        _validHeight.Add(val.Height);
                    }
                }
                return _validHeight;
            }
        }

        private List<SResolution> DebugProposedRes
        {
            get
            {
                if (_debugProposedRes == null)
                {
                    _debugProposedRes = new List<SResolution>();
                    FillValidResolutions(_debugProposedRes);
                }
                return _debugProposedRes;
            }
        }

        /// <summary>
        /// The json argument is not read; the value is taken from the current screen size. If that
        /// size is invalid and a closest valid resolution exists, that one is stored and applied.
        /// Otherwise the current size is stored as is.
        /// </summary>
        public override void Deserialize(string json)
        {
            SResolution res = GetAppliedResolution();
            if (IsResolutionValid(res) == false && TryGetClosestValidResolution(res, out SResolution output))
            {
                SetValue(GetString(output));
                ApplyValue(output);
            }
            else
            {
                SetValue(GetString(res));
            }
        }

        /// <summary>
        /// Returns an empty string, so nothing about the resolution is kept in saved data;
        /// Deserialize rebuilds it from the screen.
        /// </summary>
        public override string Serialize()
        {
            return string.Empty;
        }

        public override string GetAppliedValue()
        {
            return GetString(GetAppliedResolution());
        }

        public SResolution GetAppliedResolution()
        {
            return new SResolution()
            {
                Width = Screen.width,
                Height = Screen.height
            };
        }

        /// <summary>
        /// Null, empty or unknown strings give the current screen size together with false.
        /// </summary>
        public override bool TryGetValue(string input, out SResolution output)
        {
            if (input.IsNullOrEmpty() || Values.TryGetValue(input, out output) == false)
            {
                output = GetAppliedResolution();
                return false;
            }
            return true;
        }

        public override string GetString(SResolution value)
        {
            return value.UniqueId;
        }

        /// <summary>
        /// Skips the call when the size already matches the screen, so reapplying the current value
        /// starts no async change.
        /// </summary>
        public override void ApplyValue(SResolution value)
        {
            if (value.Equals(GetAppliedResolution()))
            {
                return;
            }

            ScreenResolutionUtility.SetResolutionAsync(value.Width, value.Height);
        }

        public override string GetDefaultValue()
        {
            return GetString(GetDefaultValidResolution());
        }

        /// <summary>
        /// The configured default wins when it is among the candidates or when there are none.
        /// Otherwise the first candidate in fill order is used.
        /// </summary>
        public SResolution GetDefaultValidResolution()
        {
            using (PoolableList<SResolution>.Pool(out var resolutions))
            {
                FillValidResolutions(resolutions);
                if (resolutions.IsNullOrEmpty())
                {
                    return _default;
                }
                else if (resolutions.Contains(_default))
                {
                    return _default;
                }

                return resolutions.First();
            }
        }

        /// <summary>
        /// Returns false only when there are no candidates, leaving the default in the output. An
        /// exact match is returned as is. Otherwise the search starts from the default's CompareTo
        /// distance. It takes a candidate whose CompareTo value lies between minus that distance
        /// (inclusive) and the distance (exclusive), and narrows the distance each time. When no
        /// candidate qualifies, the default stays the result.
        /// </summary>
        public bool TryGetClosestValidResolution(SResolution currentResolution, out SResolution validResolution)
        {
            using (PoolableList<SResolution>.Pool(out var resolutions))
            {
                FillValidResolutions(resolutions);

                validResolution = _default;
                if (resolutions.IsNullOrEmpty())
                {
                    return false;
                }
                else if (resolutions.Contains(currentResolution))
                {
                    validResolution = currentResolution;
                    return true;
                }

                int gap = Mathf.Abs(currentResolution.CompareTo(validResolution));

                for (int i = 0, c = resolutions.Count; i < c; i++)
                {
                    SResolution res = resolutions[i];
                    int localGap = currentResolution.CompareTo(res);
                    if (localGap < gap && localGap >= -gap)
                    {
                        gap = Mathf.Abs(localGap);
                        validResolution = res;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Entries are added to Values, overwriting any with the same key, so every string handed
        /// to the dropdown can be resolved by TryGetValue.
        /// </summary>
        public bool TryFillOptions(SOptionDropdownData baseData, ICollection<SOptionDropdownData> options)
        {
            Dictionary<string, SResolution> values = Values;
            using (PoolableList<SResolution>.Pool(out var validResolutions))
            {
                FillValidResolutions(validResolutions);
                foreach (var resolution in validResolutions)
                {
                    string key = GetString(resolution);
                    values[key] = resolution;
                    options.Add(baseData.CreateNewId(key));

                    // Compares against the whole collection, so entries present before the call
                    // count toward the cap.
                    if (options.Count >= _maxItems)
                    {
                        break;
                    }
                }
                return options.Count > 0;
            }
        }

        public bool TryGetAsync(out System.Collections.IEnumerator asyncRoutine)
        {
            return ScreenResolutionUtility.TryGetApplyRoutine(out asyncRoutine);
        }

        /// <summary>
        /// Example: 1920x1080 gives about 1.78 and passes the default range, while 2560x1080 gives
        /// about 2.37 and fails it. A zero height yields infinity or NaN, which fails both
        /// comparisons.
        /// </summary>
        public bool IsRatioValid(SResolution value)
        {
            float ratio = (float)value.Width / value.Height;
            return _ratioRange.x <= ratio && ratio <= _ratioRange.y;
        }

        /// <summary>
        /// Needs both the ratio check and an equal entry in the configured list, so a monitor mode
        /// absent from that list is never valid.
        /// </summary>
        public bool IsResolutionValid(SResolution value)
        {
            return IsRatioValid(value) && _validResolutions.Contains(value);
        }

        private void FillValidResolutions(List<SResolution> resolutions)
        {
            resolutions.Clear();
            if (Screen.fullScreenMode != FullScreenMode.ExclusiveFullScreen)
            {
                // When not in exclusive fullscreen, the resolution is restricted to the current monitor resolution
                // So we create a new resolution from the current monitor size
                // It allow us to have multiple resolution on multi-screen
                DisplayInfo displayInfo = Screen.mainWindowDisplayInfo;
                SResolution displaySize = new SResolution()
                {
                    Width = displayInfo.width,
                    Height = displayInfo.height,
                };
                // Keeps only configured resolutions that the display size's Contains check
                // accepts, in configured order.
                FillResolutions(displaySize, resolutions);

                // While switching between Window and Fullscreen, Unity sometime fail to update the main Window Display Info
                // In case that happen, we have to get them from Screen.width/height
                if (resolutions.IsNullOrEmpty())
                {
                    FillResolutions(GetAppliedResolution(), resolutions);

                    // In case it still failed (which should not happen) we satisfies it with the higher resolution
                    if (resolutions.IsNullOrEmpty())
                    {
                        resolutions.Add(_validResolutions.Last());
                    }
                }
            }
            else
            {
                // Walks the monitor's modes from the end, adding those with a valid ratio and
                // skipping repeats.
                for (int i = Screen.resolutions.Length - 1; i >= 0; i--)
                {
                    Resolution res = Screen.resolutions[i];
                    if (IsRatioValid(res))
                    {
                        resolutions.AddNotNullNoDuplicate(res);
                    }
                }

                if (_useValidHeightOnly)
                {
                    // The height filter works on a pooled list taken from resolutions. When
                    // anything survives, resolutions is synchronized to it and the method returns
                    // before the intersection step.
                    using (resolutions.Pool(out var validItem))
                    {
                        RemoveInvalidHeight(validItem);

                        if (validItem.IsNullOrEmpty() == false)
                        {
                            resolutions.Synchronize(validItem);
                            return;
                        }
                    }
                }

                // The intersection runs only when it would leave something, so with no overlap the
                // ratio-filtered monitor modes are kept.
                if (_validResolutions.AnyIntersectionWith(resolutions))
                {
                    resolutions.IntersectWith(_validResolutions);
                }

                if (resolutions.IsNullOrEmpty())
                {
                    FillResolutions(GetAppliedResolution(), resolutions);

                    // In case it still failed (which should not happen) we satisfies it with the higher resolution
                    if (resolutions.IsNullOrEmpty())
                    {
                        resolutions.Add(_validResolutions.Last());
                    }
                }
            }
        }

        private void RemoveInvalidHeight(List<SResolution> resolutions)
        {
            HashSet<int> validHeight = ValidHeight;
            // Walks backwards so RemoveAt does not shift the indices still to be visited.
            for (int i = resolutions.Count - 1; i >= 0; i--)
            {
                SResolution res = resolutions[i];
                if (!validHeight.Contains(res.Height))
                {
                    resolutions.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Adds, without clearing, each configured resolution that max.Contains accepts.
        /// </summary>
        private void FillResolutions(SResolution max, List<SResolution> valids)
        {
            foreach (SResolution resolution in _validResolutions)
            {
                if (max.Contains(resolution))
                {
                    valids.Add(resolution);
                }
            }
        }

        /// <summary>
        /// Drops the lazy Values and ValidHeight caches; the debug list is kept.
        /// </summary>
        private void ClearCache()
        {
            _values = null;
            _validHeight = null;
        }
    }
}
