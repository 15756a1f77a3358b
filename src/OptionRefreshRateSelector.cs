/*
 * A refresh-rate option that sets Application.targetFrameRate, requests the rate from
 * ScreenResolutionUtility and, when _overrideVSync is on, picks a vSyncCount that divides the
 * monitor rate down to the choice. Ids are RefreshRate strings. TryFillOptions builds the list
 * from the current monitor rate, or from every rate of the current size in exclusive fullscreen,
 * plus vsync divisions and multiples of _step above MinRate. It writes them into Values so later
 * lookups find them. GetAppliedValue reverses this: it returns the monitor rate divided by
 * vSyncCount, or the frame-rate target when vsync is off.
 */
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Options
{
    internal class OptionRefreshRateSelector : OptionDropdownSelector<RefreshRate>, IOptionDropdownProvider, IOptionDropdownLabelProvider, IOptionActionAsync
    {
        /// <summary>
        /// The default id is this number as an invariant string, such as "60"; unless Values holds
        /// that exact key, TryGetValue parses it to 60000/1000.
        /// </summary>
        [SerializeField] private float _preferred = 60f;
        /// <summary>
        /// Spacing of the fixed rates offered below the highest rate; 0 or less turns them off.
        /// </summary>
        [SerializeField] private int _step = 15;
        [SerializeField] private LocalizeVariableDescription _variable;
        [SerializeField] private LocalizedStringHandler _handler;
        [SerializeField] private bool _overrideVSync = true;
        /// <summary>
        /// Highest vsync divisor tried, both when listing options and when applying.
        /// </summary>
        [SerializeField, Range(0, 4)] private int _maxVSyncCount = 4;

        private List<RefreshRate> _refreshRatesCache;
        private Dictionary<string, RefreshRate> _values;
        /// <summary>
        /// Seeded once with the rate of every supported resolution, keeping the first rate for each
        /// string; TryFillOptions adds further keys.
        /// </summary>
        public Dictionary<string, RefreshRate> Values
        {
            get
            {
                if (_values is null)
                {
                    _values = new Dictionary<string, RefreshRate>();
                    foreach (Resolution resolution in Screen.resolutions)
                    {
                        RefreshRate refreshRate = resolution.refreshRateRatio;
                        string key = GetString(refreshRate);
                        if (!_values.ContainsKey(key))
                        {
                            _values.Add(key, refreshRate);
                        }
                    }
                }
                return _values;
            }
        }

        public override string GetAppliedValue()
        {
            int vSyncCount = QualitySettings.vSyncCount;
            if (vSyncCount <= 0)
            {
                // With vsync off, the frame-rate target is returned as a plain integer; Unity's -1
                // for "no target" then makes TryGetValue pick the monitor's current rate.
                return GetString(Application.targetFrameRate);
            }
            SScreenResolution current = ScreenResolutionUtility.GetCurrent();
            RefreshRate refreshRate = current.RefreshRate;
            // Multiplying the denominator divides the rate: 144/1 with vSyncCount 2 becomes 144/2,
            // which is 72 Hz.
            refreshRate.denominator *= (uint)vSyncCount;
            return GetString(refreshRate);
        }

        public override bool TryGetValue(string input, out RefreshRate output)
        {
            if (!input.IsNullOrEmpty() && Values.TryGetValue(input, out output))
            {
                return true;
            }
            // Any other positive number is kept to millihertz: "59.94" becomes 59940/1000.
            if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out double parsed))
            {
                // Zero and negative values fall through to the monitor's current rate.
                if (parsed <= 0d) { }
                else
                {
                    output = new RefreshRate() { numerator = (uint)(parsed * 1000d), denominator = 1000 };
                    return true;
                }
            }
            output = Screen.currentResolution.refreshRateRatio;
            // Returns true on every path, so an unusable id applies the monitor's current rate.
            return true;
        }

        public override string GetString(RefreshRate value)
        {
            return value.ToString();
        }

        public string GetString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture.NumberFormat);
        }

        public string GetString(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture.NumberFormat);
        }

        public override void ApplyValue(RefreshRate value)
        {
            SScreenResolution current = ScreenResolutionUtility.GetCurrent();
            // The cap is the rounded rate raised to at least floor(MinRate): with a MinRate of 30,
            // choosing 24 Hz caps the frame rate at 30.
            int targetFrameRate = Mathf.RoundToInt((float)value.value);
            int minRate = Mathf.FloorToInt(MinRate);
            if(targetFrameRate <= minRate)
            {
                targetFrameRate = minRate;
            }
            Application.targetFrameRate = targetFrameRate;
            ScreenResolutionUtility.SetRefreshRateAsync(value);

            if (!_overrideVSync) { return; }
            RefreshRate currentRatio = ScreenResolutionUtility.GetCurrent().RefreshRate;

            // Gives both ratios a common denominator so that their numerators can be divided: 60/1
            // against 59940/1000 becomes 60000/1000 against 59940/1000.
            if (currentRatio.denominator != value.denominator && currentRatio.denominator != 0 && value.denominator != 0)
            {
                uint lcm = LCM(currentRatio.denominator, value.denominator);
                currentRatio.numerator *= lcm / currentRatio.denominator;
                value.numerator *= lcm / value.denominator;
                currentRatio.denominator = value.denominator = lcm;
            }

            // For example, monitor 144/1 and choice 72/1 give ratio 2 and remainder 0, so
            // vSyncCount is 2; 60000 against 59940 gives ratio 1 and remainder 60.
            uint ratio = currentRatio.numerator / value.numerator;
            uint remainder = currentRatio.numerator % value.numerator;
            // A remainder below the denominator means less than 1 Hz is left over; a ratio of 0
            // (the choice is above the monitor rate) or one above _maxVSyncCount turns vsync off.
            if (remainder < value.denominator && ratio > 0 && ratio <= _maxVSyncCount)
            {
                QualitySettings.vSyncCount = (int)ratio;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
            }
        }

        public override string GetDefaultValue()
        {
            return GetString(_preferred);
        }

        /// <summary>
        /// The list is rebuilt into the reused _refreshRatesCache on each call, and the entries are
        /// deduplicated by whole hertz.
        /// </summary>
        public bool TryFillOptions(SOptionDropdownData baseData, ICollection<SOptionDropdownData> options)
        {
            SScreenResolution current = ScreenResolutionUtility.GetCurrent();
            RefreshRate highest = current.RefreshRate;
            if (_refreshRatesCache is null)
            {
                _refreshRatesCache = new List<RefreshRate>(32);
            }
            else
            {
                _refreshRatesCache.Clear();
            }
            Dictionary<string, RefreshRate> values = Values;
            if(Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen)
            {
                // In exclusive fullscreen, every rate listed for the current width and height is
                // offered, and the highest of them bounds the step multiples.
                Resolution[] resolutions = Screen.resolutions;
                for (int i = resolutions.Length - 1; i >= 0; i--)
                {
                    Resolution resolution = resolutions[i];
                    if(resolution.width == current.Width && resolution.height == current.Height)
                    {
                        RefreshRate rate = resolution.refreshRateRatio;
                        if(rate.CompareTo(highest) > 0)
                        {
                            highest = rate;
                        }
                        AddVSyncRefreshRate(_refreshRatesCache, rate);
                    }
                }
            }
            else
            {
                AddVSyncRefreshRate(_refreshRatesCache, highest);
            }
            
            if(_step > 0)
            {
                float minRate = MinRate;
                // With a highest rate of 144 and a step of 15, i runs from 9 down, giving 135,
                // 120, 105 and so on until a rate falls below MinRate.
                for(int i = Mathf.FloorToInt(((float)highest.value) / _step); i > 0; i--)
                {
                    int stepRate = Mathf.RoundToInt(i * _step);
                    if (stepRate < minRate)
                    {
                        break;
                    }
                    AddRefreshRate(_refreshRatesCache, new RefreshRate() { numerator = (uint)stepRate, denominator = 1 });
                }
            }
            _refreshRatesCache.Sort();
            // The sort is ascending, and reading it backwards lists the highest rate first.
            for (int i = _refreshRatesCache.Count - 1; i >= 0; i--)
            {
                RefreshRate rate = _refreshRatesCache[i];
                string key = GetString(rate);
                // Stored so that TryGetValue resolves this id later; an existing entry with the
                // same string is replaced.
                values[key] = rate;
                options.Add(baseData.CreateNewId(key));
            }
            // Also counts entries that were in the collection before this call.
            return !options.IsNullOrEmpty();
        }

        public bool TryComputeLabel(SOptionDropdownData data, ref LocalizedStringHandler handler, out string fallback)
        {
            fallback = data.UniqueId;
            // The rate goes to the format as a double, for example 59.94 for 59940/1000.
            double value = TryGetValue(data.UniqueId, out RefreshRate rate) ? rate.value : _preferred;
            handler.SetOrCreateVariable<double, DoubleVariable>(_variable.SmartKey, value);
            _handler.CopyReferenceTo(handler);
            return !handler.IsEmpty;
        }

        /// <summary>
        /// Adds the rate and its divisions by 2 up to _maxVSyncCount, stopping at the first one
        /// below MinRate: 144 Hz with a MinRate of 30 and a maximum of 4 gives 144, 72, 48 and 36.
        /// </summary>
        private void AddVSyncRefreshRate(List<RefreshRate> rates, RefreshRate rate)
        {
            float minRate = MinRate;
            if(rate.value < minRate) {  return; }
            AddRefreshRate(rates, rate);
            if (!_overrideVSync) { return; }
            for (uint i = 2; i <= _maxVSyncCount; i++)
            {
                RefreshRate dividedRate = new RefreshRate() { numerator = rate.numerator, denominator = rate.denominator * i };
                if (dividedRate.value < minRate)
                {
                    return;
                }
                AddRefreshRate(rates, dividedRate);
            }
        }

        private bool AddRefreshRate(List<RefreshRate> rates, RefreshRate rate)
        {
            // Integer division truncates, so 59.94 and 59 Hz both count as 59, and whichever was
            // added first is kept.
            uint value = rate.numerator / rate.denominator;
            foreach (RefreshRate existing in rates)
            {
                if(value == existing.numerator / existing.denominator) { return false; }
            }
            rates.Add(rate);
            return true;
        }

        /// <summary>
        /// The inverse of Tick.FrameDuration, so 0.02 s gives 50 Hz; a duration that is not
        /// positive gives 10.
        /// </summary>
        private float MinRate
        {
            get
            {
                float frameDuration = Tick.FrameDuration;
                if (frameDuration <= 0) { return 10; }
                return 1f / frameDuration;
            }
        }

        /// <summary>
        /// Euclid's algorithm, repeating remainders until b reaches 0.
        /// </summary>
        private static uint GCD(uint a, uint b)
        {
            while (b != 0)
            {
                uint temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }

        private static uint LCM(uint a, uint b)
        {
            // Dividing before multiplying keeps the intermediate value small: 6 and 4 give (6/2)*4
            // = 12.
            return (a / GCD(a, b)) * b;
        }

        public bool TryGetAsync(out IEnumerator asyncRoutine)
        {
            return ScreenResolutionUtility.TryGetApplyRoutine(out asyncRoutine);
        }
    }
}
