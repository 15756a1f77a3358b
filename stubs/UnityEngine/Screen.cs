// Stand-in for Unity's Screen and the device behind it: displays, the mode list, the window's
// size, mode, refresh rate and display. Changes are requests that land at the next frame step
// (StandIn.Frame), as a real window's do; a new size tells the canvases (UIBehaviour).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    [Serializable]
    public struct RefreshRate : IComparable<RefreshRate>, IEquatable<RefreshRate>
    {
        public uint numerator;
        public uint denominator;

        public double value => denominator == 0 ? 0d : (double)numerator / denominator;

        public int CompareTo(RefreshRate other) => value.CompareTo(other.value);
        public bool Equals(RefreshRate other) => value.Equals(other.value);
        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public RefreshRate refreshRateRatio;
    }

    public struct DisplayInfo : IEquatable<DisplayInfo>
    {
        public string name;
        public int width;
        public int height;
        public RefreshRate refreshRate;

        public bool Equals(DisplayInfo other) =>
            name == other.name && width == other.width && height == other.height && refreshRate.Equals(other.refreshRate);
        public override string ToString() => $"{name} ({width} x {height} @ {refreshRate}Hz)";
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Only completion is tracked here. Unity's AsyncOperation also has progress, priority and
        /// a completed event.
        /// </summary>
        public bool isDone { get; internal set; }
    }

    public static class Screen
    {
        private static DisplayInfo[] s_Displays;
        private static Resolution[] s_Modes;
        private static int s_Display, s_Width, s_Height;
        private static FullScreenMode s_Mode;
        private static RefreshRate s_Rate;

        // Requests waiting for the next frame step.
        private static bool s_SizePending;
        private static int s_NewWidth, s_NewHeight;
        private static FullScreenMode? s_NewMode;
        private static RefreshRate? s_NewRate;
        private static int s_NewDisplay = -1;
        private static readonly List<AsyncOperation> s_Moves = new List<AsyncOperation>();

        static Screen() => SetUpDefault();

        /// <summary>
        /// The default device is one fixed 1920 x 1080, 60 Hz display with two modes, whatever the
        /// machine. Unity reports the real hardware.
        /// </summary>
        internal static void SetUpDefault()
        {
            var rate = new RefreshRate { numerator = 60, denominator = 1 };
            SetUp(new[] { new DisplayInfo { name = "Display 1", width = 1920, height = 1080, refreshRate = rate } },
                new[] { new Resolution { width = 1280, height = 720, refreshRateRatio = rate }, new Resolution { width = 1920, height = 1080, refreshRateRatio = rate } },
                0, 1920, 1080, FullScreenMode.FullScreenWindow);
        }

        // The host's device: its displays, its mode list (ascending), and the window's state.
        public static void SetUp(DisplayInfo[] displays, Resolution[] modes, int mainDisplay, int width, int height, FullScreenMode mode)
        {
            if (displays == null || displays.Length == 0) throw new ArgumentException("At least one display is needed.", nameof(displays));
            if (mainDisplay < 0 || mainDisplay >= displays.Length) throw new ArgumentOutOfRangeException(nameof(mainDisplay));
            s_Displays = (DisplayInfo[])displays.Clone();
            s_Modes = modes == null ? new Resolution[0] : (Resolution[])modes.Clone();
            s_Display = mainDisplay;
            s_Width = width;
            s_Height = height;
            s_Mode = mode;
            s_Rate = displays[mainDisplay].refreshRate;
            s_SizePending = false;
            s_NewMode = null;
            s_NewRate = null;
            s_NewDisplay = -1;
            s_Moves.Clear();
        }

        public static int width => s_Width;
        public static int height => s_Height;

        public static FullScreenMode fullScreenMode
        {
            get => s_Mode;
            set => s_NewMode = value;
        }

        public static Resolution[] resolutions => (Resolution[])s_Modes.Clone();

        public static Resolution currentResolution
        {
            get
            {
                if (s_Mode == FullScreenMode.ExclusiveFullScreen)
                    return new Resolution { width = s_Width, height = s_Height, refreshRateRatio = s_Rate };
                DisplayInfo display = s_Displays[s_Display];
                return new Resolution { width = display.width, height = display.height, refreshRateRatio = display.refreshRate };
            }
        }

        public static DisplayInfo mainWindowDisplayInfo => s_Displays[s_Display];

        public static void GetDisplayLayout(List<DisplayInfo> displays)
        {
            displays.Clear();
            displays.AddRange(s_Displays);
        }

        // The window is on that display at the next frame step. A display not in the layout is
        // refused: logged, nothing moves, and the operation is done at once.
        public static AsyncOperation MoveMainWindowTo(ref DisplayInfo display, Vector2Int position)
        {
            var operation = new AsyncOperation();
            int index = Array.IndexOf(s_Displays, display);
            if (index < 0)
            {
                Debug.LogError($"MoveMainWindowTo: display {display} is not in the layout.");
                operation.isDone = true;
                return operation;
            }
            s_NewDisplay = index;
            s_Moves.Add(operation);
            return operation;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            s_SizePending = true;
            s_NewWidth = width;
            s_NewHeight = height;
            s_NewMode = fullscreenMode;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate)
        {
            SetResolution(width, height, fullscreenMode);
            s_NewRate = preferredRefreshRate;
        }

        // Part of the frame step: lands the requests, then tells the canvases of a new size.
        internal static void Land()
        {
            if (s_NewDisplay >= 0)
            {
                s_Display = s_NewDisplay;
                s_Rate = s_Displays[s_Display].refreshRate;
                s_NewDisplay = -1;
            }
            foreach (AsyncOperation move in s_Moves) move.isDone = true;
            s_Moves.Clear();
            if (s_NewMode.HasValue) s_Mode = s_NewMode.Value;
            if (s_NewRate.HasValue && s_Mode == FullScreenMode.ExclusiveFullScreen) s_Rate = s_NewRate.Value;
            bool resized = s_SizePending && (s_NewWidth != s_Width || s_NewHeight != s_Height);
            if (s_SizePending)
            {
                s_Width = s_NewWidth;
                s_Height = s_NewHeight;
            }
            s_SizePending = false;
            s_NewMode = null;
            s_NewRate = null;
            if (!resized) return;
            foreach (UIBehaviour ui in Lifecycle.s_UI.ToArray())
            {
                if (ui.isActiveAndEnabled) Lifecycle.Send(ui, "OnRectTransformDimensionsChange");
            }
        }
    }
}
