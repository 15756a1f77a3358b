 /*
  * Float option asset that also exposes a slider range and step count through IOptionSlider,
  * defaulting to range 0..1 with 10 steps.
  */
 using System;
using UnityEngine;
using Rentetor.Tools.ValueTarget;
using Rentetor.Tools.Values;

namespace Rentetor.Tools.Options
{
    [CreateAssetMenu(fileName = "OptionSliderSelector.option.slider.asset", menuName = "Rentetor/Options/OptionSliderSelector")]
    internal class OptionSliderSelector : OptionSelector<float, FloatValueRef, FloatValue>, IOptionSlider
    {
        /// <summary>
        /// Vector2.up is (0, 1).
        /// </summary>
        [SerializeField]
        private Vector2ValueRef _range = new Vector2ValueRef(Vector2.up);

        [SerializeField]
        private IntValueRef _steps = new IntValueRef(10);

        public Vector2 Range => _range;

        public int Steps => _steps;
    }

}
