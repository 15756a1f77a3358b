using System;
using System.Collections;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    /// The size and refresh rate the game runs at.
    /// </summary>
    public struct SScreenResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public RefreshRate RefreshRate { get; set; }
    }

    /// <summary>
    /// Asks Unity's Screen for size, window mode and refresh rate changes, which land a few frames
    /// later, and hands out a routine that waits for them.
    /// </summary>
    public static class ScreenResolutionUtility
    {
        /// <summary>
        /// How long a change may take to land before it is no longer waited for.
        /// </summary>
        private const int MaxWaitedFrames = 10;

        private static WaitForRentetorCoroutine _apply;

        /// <summary>
        /// The size last asked for, and the routine that waits for it to land.
        /// </summary>
        private static Vector2Int _size;
        private static WaitForRentetorCoroutine _resize;

        public static SScreenResolution GetCurrent()
        {
            return new SScreenResolution()
            {
                Width = Screen.width,
                Height = Screen.height,
                RefreshRate = Screen.currentResolution.refreshRateRatio,
            };
        }

        public static void SetResolutionAsync(int width, int height)
        {
            Screen.SetResolution(width, height, Screen.fullScreenMode);
            Wait(() => Screen.width == width && Screen.height == height);
            _size = new Vector2Int(width, height);
            _resize = _apply;
        }

        public static void SetFullScreenModeAsync(FullScreenMode mode)
        {
            Screen.fullScreenMode = mode;
            Wait(() => Screen.fullScreenMode == mode);
        }

        /// <summary>
        /// Only exclusive fullscreen can switch the display's rate; it keeps a size that is still landing.
        /// </summary>
        public static void SetRefreshRateAsync(RefreshRate rate)
        {
            if (Screen.fullScreenMode != FullScreenMode.ExclusiveFullScreen)
                return;

            Vector2Int size = _resize.IsNullOrStopped() ? new Vector2Int(Screen.width, Screen.height) : _size;
            Screen.SetResolution(size.x, size.y, Screen.fullScreenMode, rate);
            Wait(() => Screen.currentResolution.refreshRateRatio.Equals(rate));
        }

        /// <summary>
        /// Hands out a routine that ends once the requested changes have landed; false when none is pending.
        /// </summary>
        public static bool TryGetApplyRoutine(out IEnumerator routine)
        {
            routine = _apply;
            return !_apply.IsNullOrStopped();
        }

        private static void Wait(Func<bool> landed)
        {
            WaitForRentetorCoroutine previous = _apply;
            _apply = CoroutineHelper.StartCoroutine(WaitRoutine(previous, landed));
        }

        private static IEnumerator WaitRoutine(WaitForRentetorCoroutine previous, Func<bool> landed)
        {
            if (!previous.IsNullOrStopped())
                yield return previous;

            for (int frame = 0; frame < MaxWaitedFrames && !landed(); frame++)
                yield return null;
        }
    }

    /// <summary>
    /// The simulation's clock.
    /// </summary>
    public static class Tick
    {
        /// <summary>
        /// The length of one simulation frame, in seconds.
        /// </summary>
        public static float FrameDuration => Time.fixedDeltaTime;
    }

    /// <summary>
    /// Device facts that the editor answers for the build target, and a player for itself.
    /// </summary>
    public static class SafeEditorUtility
    {
        public static RuntimePlatform GetTargetPlatform() => Application.platform;

        public static System.Globalization.CultureInfo GetSystemCulture() => System.Globalization.CultureInfo.CurrentUICulture;

        public static SystemLanguage GetSystemLanguage() => Application.systemLanguage;
    }
}
