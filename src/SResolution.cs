/*
 * A serializable width-by-height pair that also serves as a resolution id, formatted like "1920 x
 * 1080". It converts from a Unity Resolution, dropping the refresh rate, and back again with a
 * given rate. It scales by an integer or a float factor, where the float version rounds each axis,
 * and it orders by height, then by width.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [Serializable]
    internal struct SResolution : IUniqueId, IEquatable<SResolution>, IComparable<SResolution>
    {
        [SerializeField] private int _width;
        [SerializeField] private int _height;

        public string UniqueId => $"{_width} x {Height}";
        public int Width
        {
            get => _width;
            set => _width = value;
        }
        public int Height
        {
            get => _height;
            set => _height = value;
        }

        /// <summary>
        /// Only the size is compared, since no refresh rate is stored.
        /// </summary>
        public bool Equals(SResolution other)
        {
            return _width.Equals(other._width) && _height.Equals(other._height);
        }

        public static implicit operator SResolution(Resolution resolution)
        {
            return new SResolution() { Width = resolution.width, Height = resolution.height };
        }

        public static SResolution operator *(SResolution resolution, int multiplier)
        {
            return new SResolution() { _width = resolution._width * multiplier, _height = resolution._height * multiplier };

        }

        public static SResolution operator *(SResolution resolution, float multiplier)
        {
            // For example, 1366 x 768 scaled by 0.5 becomes 683 x 384.
            return new SResolution() { _width = Mathf.RoundToInt(resolution._width * multiplier), _height = Mathf.RoundToInt(resolution._height * multiplier) };
        }

        public Resolution GetResolution(RefreshRate refreshRate)
        {
            return new Resolution() { width = _width, height = _height, refreshRateRatio = refreshRate };
        }

        public bool Contains(SResolution resolution)
        {
            // True when this size is at least as large on both axes, so equal sizes contain each
            // other.
            return _width >= resolution.Width && _height >= resolution.Height;
        }

        public override string ToString()
        {
            return UniqueId;
        }

        public int CompareTo(SResolution other)
        {
            // The sign comes from height, then width for equal heights; the magnitude is the
            // distance in pixels on both axes.
            int wDiff = _width - other._width;
            int hDiff = _height - other._height;
            // 1920x1200 against 2560x1080 gives 120 + 640 = 760; 1920x1080 against 2560x1080 gives
            // 0 - 640 = -640.
            if(hDiff > 0 || (hDiff == 0 && wDiff > 0))
            {
                return hDiff + Mathf.Abs(wDiff);
            }
            return hDiff - Mathf.Abs(wDiff);
        }
    }
}
