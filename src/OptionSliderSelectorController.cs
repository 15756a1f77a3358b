/*
 * Maps an option value onto a stepped slider. SetupSelector reads the range and step count from
 * the sheet's IOptionSlider and publishes them to the view targets. The view reports a step index
 * through the step getter, and GetValue turns it back into a value in Range. UpdateSlider sets
 * both the raw value and the rounded step index. The concrete float controller passes slider
 * values through unchanged.
 */
using Rentetor.Tools.Options;
using Rentetor.Tools.ValueTarget;
using System;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    abstract internal class OptionSliderSelectorController<T, TSelector> : OptionSelectorController<T, TSelector>
        where TSelector : OptionSelector<T>
    {
        [SerializeField]
        private FloatTarget _stepValueTarget = null;
        [SerializeField]
        private FloatTargetGetter _stepValueGetter = null;

        [SerializeField]
        private Vector2Target _stepValueRangeTarget = null;

        [SerializeField]
        private FloatTarget _target = null;

        [SerializeField]
        private Vector2Target _rangeTarget = null;

        [SerializeField]
        private IntTarget _stepsTarget = null;

        [SerializeField]
        private FloatTarget _stepTarget = null;

        private IOptionSlider _slider = null;

        private Action<float> _onStepValueGetterChangeCallback = null;

        /// <summary>
        /// Cached so that registering and unregistering pass the same delegate instance without
        /// allocating each time.
        /// </summary>
        private Action<float> OnStepValueGetterChangeCallback
            => _onStepValueGetterChangeCallback ?? (_onStepValueGetterChangeCallback = ControllerRequestValueSelect);

        protected abstract T GetSelectedValueFromSlider(float value);

        /// <summary>
        /// Falls back to (0, 1) until SetupSelector has found a slider.
        /// </summary>
        protected Vector2 Range => _slider?.Range ?? Vector2.up;

        protected float RangeSize
        {
            get
            {
                Vector2 range = Range;
                return range.y - range.x;
            }
        }

        /// <summary>
        /// At least 2 steps, also when there is no slider: the minimum that keeps the Steps-1
        /// divisor above zero.
        /// </summary>
        protected int Steps => Mathf.Max(_slider?.Steps ?? 2, 2);

        protected void UpdateSlider(float value)
        {
            _target.SafeSetValue(value);

            float stepValue = GetStepValue(value);
            _stepValueTarget.SafeSetValue(stepValue);
        }

        protected override void Register(bool toggle)
        {
            _stepValueGetter.Safe()?.Register(this, OnStepValueGetterChangeCallback, toggle);
        }

        /// <summary>
        /// The selector value passed in is ignored; the result always comes from the step getter's
        /// current index.
        /// </summary>
        protected override T GetSelectedValue(T selectorValue)
        => GetSelectedValueFromSlider(GetValue(_stepValueGetter.SafeGetValue()));

        protected override void SetupSelector(OptionSheet sheet, TSelector selector)
        {
            if (sheet.IsNull() || sheet.TryGetValue(out _slider) == false)
            {
                return;
            }

            Vector2 range = _slider.Range;
            // Range is a copy of the struct, so the swap orders only the published range.
            if (range.x > range.y)
            {
                ref float min = ref range.x;
                ref float max = ref range.y;
                (min, max) = (max, min);
            }
            _rangeTarget.SafeSetValue(range);

            int steps = _slider.Steps;
            if (steps < 2)
            {
                steps = 2;
            }
            _stepsTarget.SafeSetValue(steps);
            // Step indices run from 0 to steps - 1, for example 0..9 for 10 steps.
            _stepValueRangeTarget.SafeSetValue(new Vector2(0, steps - 1));

            float rangeSize = RangeSize;
            if (rangeSize <= 0)
            {
                rangeSize = 1;
            }

            // Example: range (0, 1) with 10 steps gives 1 / 9, about 0.111 per step.
            float stepSize = rangeSize / (steps - 1);

            _stepTarget.SafeSetValue(stepSize);
        }

        private float GetValue(float stepValue)
        {
            float min = Range.x;
            float rangeSize = RangeSize;
            if (rangeSize <= 0)
            {
                return min;
            }

            // Example: range (0, 1), 10 steps, index 3 gives 3 / 9 = 0.333. Indices past the end
            // clamp to the range.
            float steps = stepValue / (Steps - 1) * rangeSize;
            return Mathf.Clamp(min + steps, Range.x, Range.y);
        }

        private float GetStepValue(float value)
        {
            float min = Range.x;
            float rangeSize = RangeSize;
            if (rangeSize <= 0)
            {
                return 0;
            }

            // Example: range (0, 1), 10 steps, value 0.4 gives 3.6, rounded to step 4. An empty or
            // inverted range gives step 0.
            return Mathf.RoundToInt((value - min) / rangeSize * (Steps - 1));
        }
    }

    internal class OptionSliderSelectorController : OptionSliderSelectorController<float, OptionSliderSelector>
    {
        protected override float GetSelectedValueFromSlider(float value)
        => value;

        protected override void OnSelectValue(OptionSliderSelector selector, float value)
        {
            UpdateView(value);
        }

        protected override void UpdateView(float value)
        {
            UpdateSlider(value);
        }
    }
}
