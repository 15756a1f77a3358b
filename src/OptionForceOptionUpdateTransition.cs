/*
 * Transition step that triggers the update callback of each configured sheet at once, optionally
 * descending into the sheets each one provides. It waits for nothing, returning
 * CoroutineHelper.Null.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.FSM;
using Rentetor.Tools.GUI;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    class OptionForceOptionUpdateTransition : TransitionView
    {
        [SerializeField] List<OptionSheet> _options;
        [SerializeField] bool _callRecursively;

        protected override IEnumerator GetRun()
        {
            foreach (OptionSheet sheet in _options)
            {
                CallUpdateCallback(sheet);
            }

            return CoroutineHelper.Null;
        }

        void CallUpdateCallback(OptionSheet sheet)
        {
            sheet.TryCallUpdateCallbackOrDelay<OptionSheet>();
            if(_callRecursively)
            {
                // Each recursion level rents its own pooled list, which is returned when this
                // scope ends after all of its sub-sheets are processed.
                using var pool = PoolableList<OptionSheet>.Pool(out List<OptionSheet> subSheets);
                sheet.FillDatas(subSheets);
                foreach (OptionSheet subSheet in subSheets)
                {
                    CallUpdateCallback(subSheet);
                }
            }
        }
    }
}
