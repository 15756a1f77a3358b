// Stand-in for the game's FMOD bus and VCA handles (FMOD can't be had here). Each handle names a
// bus or VCA by its path; the stand-in mixer keeps each one's volume (default 1) and mute, so two
// handles on the same path share them, as they would in FMOD.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Audio
{
    [Serializable]
    public abstract class FmodAudioHandle
    {
        [SerializeField] private string _path = "";

        // Path -> (volume, mute), one mixer for buses and one for VCAs.
        internal abstract Dictionary<string, (float volume, bool mute)> Mixer { get; }

        private (float volume, bool mute) Channel => Mixer.TryGetValue(_path ?? "", out var channel) ? channel : (1f, false);

        public float GetVolume() => Channel.volume;
        public bool GetMute() => Channel.mute;
        public void ApplyVolume(bool isMute, float volume) => Mixer[_path ?? ""] = (volume, isMute);
    }

    [Serializable]
    public class FmodAudioBusHandle : FmodAudioHandle
    {
        internal static readonly Dictionary<string, (float, bool)> s_Buses = new Dictionary<string, (float, bool)>();
        internal override Dictionary<string, (float volume, bool mute)> Mixer => s_Buses;
    }

    [Serializable]
    public class FmodAudioVCAHandle : FmodAudioHandle
    {
        internal static readonly Dictionary<string, (float, bool)> s_VCAs = new Dictionary<string, (float, bool)>();
        internal override Dictionary<string, (float volume, bool mute)> Mixer => s_VCAs;
    }
}
