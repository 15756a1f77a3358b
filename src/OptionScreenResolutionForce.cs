/*
 * Keeps the screen at a valid resolution while this canvas object is enabled. It finds the first
 * OptionResolutionSelector in the option sheet tree, depth first, and disables itself when there
 * is none. On enable and on every rect size change, CheckScreen either waits for a pending
 * asynchronous resolution change or, when the current size is invalid, selects and applies the
 * closest valid one. After resizes and waits, update callbacks run on the whole sheet tree.
 */
using Rentetor.Helpers.Coroutines;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rentetor.Tools.Options
{
    [RequireComponent(typeof(CanvasScaler))]
    internal class OptionScreenResolutionForce : UIBehaviour
    {
        [SerializeField]
        private OptionSheet _optionDisplay = null;

        /// <summary>
        /// Non-null while a wait for a pending resolution change runs; CheckScreen does nothing
        /// until it is cleared.
        /// </summary>
        private WaitForRentetorCoroutine _waitRoutine = null;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (TryGetResolutionOption(out var option) == false)
            {
                enabled = false;
                return;
            }

            Register(true);
            CheckScreen();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            CheckScreen();
            CallUpdateCallback(_optionDisplay);
        }

        protected override void OnDisable()
        {
            Register(false);
            // OnEnable checks the screen again, so a wait still running is not needed anymore.
            _waitRoutine.SafeStopIfRunning();
            base.OnDisable();
        }

        private void Register(bool toggle)
        {
        }

        private void CheckScreen()
        {
            if (TryGetResolutionOption(out var option) == false)
            {
                return;
            }

            if (_waitRoutine.IsNullOrStopped() == false)
            {
                return;
            }

            // A change is still in progress, so the current size is not judged yet; the routine
            // checks again once it ends.
            if (ScreenResolutionUtility.TryGetApplyRoutine(out _))
            {
                _waitRoutine = CoroutineHelper.StartAndWait(CheckRoutine());
                return;
            }

            SResolution current = option.GetAppliedResolution();
            if (option.IsResolutionValid(current))
            {
                return;
            }

            // With no candidates the closest-resolution search fails, and the default valid
            // resolution is used instead.
            if (option.TryGetClosestValidResolution(current, out var best) == false)
            {
                best = option.GetDefaultValidResolution();
            }

            if (current.Equals(best))
            {
                return;
            }

            Debug.LogWarning($"[{Time.frameCount}] {name} The current Resolution is not valid {current}. It will fallback to the closest valid resolution {best}.", this);

            // Stores the choice as the option value and then starts the change.
            option.SetValue(option.GetString(best));
            option.ApplyValue(best);
        }

        private IEnumerator CheckRoutine()
        {
            // Yields each pending apply routine in turn until none is reported.
            while (ScreenResolutionUtility.TryGetApplyRoutine(out var asyncRoutine))
            {
                yield return asyncRoutine;
            }
            // The handle must be cleared before CheckScreen, which otherwise returns early while a
            // wait is recorded.
            _waitRoutine.SafeStopIfRunning();
            _waitRoutine = null;

            CheckScreen();
            CallUpdateCallback(_optionDisplay);
        }

        private bool TryGetResolutionOption(out OptionResolutionSelector optionResolution)
        {
            optionResolution = null;
            if (_optionDisplay.TryIgnore(_optionDisplay))
            {
                return false;
            }

            return TryGetResolutionRecursive(_optionDisplay, out optionResolution);
        }

        /// <summary>
        /// Checks the sheet's own data before its sub-sheets and stops at the first match.
        /// </summary>
        private static bool TryGetResolutionRecursive(OptionSheet sheet, out OptionResolutionSelector optionResolution)
        {
            if (sheet.TryGetData(out optionResolution))
            {
                return true;
            }


            using (sheet.PoolDatas<OptionSheet>(out var sheets))
            {
                foreach (OptionSheet subSheet in sheets)
                {
                    if (TryGetResolutionRecursive(subSheet, out optionResolution))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Recurses into every sub-sheet returned by FillDatas; a null sheet ends that branch.
        /// </summary>
        private void CallUpdateCallback(OptionSheet sheet)
        {
            if (sheet.IsNull())
            {
                return;
            }

            sheet.TryCallUpdateCallbackOrDelay();

            using (PoolableList<OptionSheet>.Pool(out var sheets))
            {
                sheet.FillDatas(sheets);
                foreach (OptionSheet subSheet in sheets)
                {
                    CallUpdateCallback(subSheet);
                }
            }

        }
    }
}
