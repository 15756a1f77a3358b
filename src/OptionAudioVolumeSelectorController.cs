/*
 * Wires one volume option to FMOD buses and VCAs and to a slider view. SVolumeOption carries a
 * mute flag and a 0..1 volume. OptionAudioVolumeSelector pushes that pair to every listed bus and
 * VCA, and reads it back from the first one. The controller converts between the slider's gain
 * range and the stored volume. Slider or mute-getter changes build a new option through
 * GetSelectedValueFromSlider, and a selected option goes back to the mute target and the slider
 * through UpdateView.
 */
using Rentetor.Tools.Audio;
using Rentetor.Tools.Options;
using Rentetor.Tools.ValueTarget;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [Serializable]
    public struct SVolumeOption : IEquatable<SVolumeOption>
    {
        /// <summary>
        /// Stored inverted, so a zero-initialized struct reads as muted with volume 0, while the
        /// constructors take isMute directly.
        /// </summary>
        [SerializeField]
        private bool _isUnmute;
        [SerializeField, Range(0, 1)]
        private float _volume;

        public SVolumeOption(bool isMute, float volume)
        {
            _isUnmute = !isMute;
            _volume = volume;
        }

        public SVolumeOption(bool isMute) : this(isMute, 1)
        { }

        public SVolumeOption(float volume) : this(false, volume)
        { }

        public bool IsMute
        {
            get => !_isUnmute;
            set => _isUnmute = !value;
        }
        public float Volume
        {
            get => _volume;
            set => _volume = value;
        }

        public bool Equals(SVolumeOption other)
        {
            // Floats are compared exactly, so two volumes that differ by any rounding amount are
            // not equal.
            return _isUnmute == other._isUnmute && _volume == other._volume;
        }
    }


    [CreateAssetMenu(fileName = "OptionAudioVolumeSelector.volume.option.asset", menuName = "Rentetor/Options/OptionAudioVolumeSelector")]
    internal class OptionAudioVolumeSelector : OptionSelector<SVolumeOption>, IOptionSlider
    {
        [SerializeField]
        private SVolumeOption _default = new SVolumeOption(false, 1);

        [SerializeField]
        private List<FmodAudioBusHandle> _bus = new List<FmodAudioBusHandle>();
        [SerializeField]
        private List<FmodAudioVCAHandle> _vca = new List<FmodAudioVCAHandle>();

        [SerializeField]
        private Values.Vector2ValueRef _range = new Values.Vector2ValueRef(Vector2.up);

        [SerializeField]
        private Values.IntValueRef _steps = new Values.IntValueRef(10);

        public Vector2 Range => _range;

        public int Steps => _steps;

        /// <summary>
        /// Reads back only the first bus, or the first VCA when no bus is listed. With both lists
        /// empty it returns the serialized default.
        /// </summary>
        public override SVolumeOption GetAppliedValue()
        {
            foreach (FmodAudioBusHandle bus in _bus)
            {
                float volume = bus.GetVolume();
                return new SVolumeOption(bus.GetMute(), volume);
            }

            foreach (FmodAudioVCAHandle vca in _vca)
            {
                float volume = vca.GetVolume();
                return new SVolumeOption(vca.GetMute(), volume);
            }

            return GetDefaultValue();
        }

        /// <summary>
        /// Every bus and every VCA gets the same mute flag and volume.
        /// </summary>
        protected override void ApplyValue(SVolumeOption value)
        {
            foreach (FmodAudioBusHandle bus in _bus)
            {
                bus.ApplyVolume(value.IsMute, value.Volume);
            }

            foreach (FmodAudioVCAHandle vca in _vca)
            {
                vca.ApplyVolume(value.IsMute, value.Volume);
            }
        }

        public override SVolumeOption GetDefaultValue()
        => _default;
    }

    internal class OptionAudioVolumeSelectorController : OptionSliderSelectorController<SVolumeOption, OptionAudioVolumeSelector>
    {
        [SerializeField]
        private BoolTarget _muteTarget = null;

        [SerializeField]
        private BoolTargetGetter _muteGetter = null;

        private Action<bool> _onMuteGetterChangeCallback = null;

        private Action<bool> OnMuteGetterChangeCallback
            => _onMuteGetterChangeCallback ?? (_onMuteGetterChangeCallback = ControllerRequestValueSelect);

        private float RangeDelta => Range.y - Range.x;

        protected override void Register(bool toggle)
        {
            base.Register(toggle);
            _muteGetter.Safe()?.Register(this, OnMuteGetterChangeCallback, toggle);
        }

        /// <summary>
        /// Mute comes from the mute getter, not from the slider. The slider value is a gain in
        /// Range and is normalized to a volume.
        /// </summary>
        protected override SVolumeOption GetSelectedValueFromSlider(float value)
        => new SVolumeOption(_muteGetter.SafeGetValue(), Gain2Volume(value));

        protected override void OnSelectValue(OptionAudioVolumeSelector selector, SVolumeOption value)
        {
            UpdateView(value);
        }

        protected override void UpdateView(SVolumeOption value)
        {
            _muteTarget.SafeSetValue(value.IsMute);
            UpdateSlider(Volume2Gain(value.Volume));
        }

        /// <summary>
        /// Example with Range (-80, 0): gain -20 gives (-20 + 80) / 80 = 0.75. Values outside the
        /// range clamp to 0 or 1.
        /// </summary>
        private float Gain2Volume(float value)
        => Mathf.Clamp01((value - Range.x) / RangeDelta);

        /// <summary>
        /// Inverse of Gain2Volume without clamping: volume 0.75 with Range (-80, 0) gives -80 +
        /// 0.75 * 80 = -20.
        /// </summary>
        private float Volume2Gain(float volume)
        => Range.x + (volume * RangeDelta);
    }
}
