using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.FSM;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    // Used to select different sheet depending on different parameters on states
    class OptionSetupReferencesTransition : TransitionView
    {
        [SerializeField] List<ReferenceTargets> _references;

        protected override IEnumerator GetRun()
        {
            foreach (ReferenceTargets targets in _references)
            {
                // Find the first valid sheet in the list and set it
                TryGetValidSheet(targets, out OptionSheet sheet);
                // Clears the reference when no sheet qualifies, because sheet is null then.
                targets.Reference.SafeSetObject(sheet);
            }

            return CoroutineHelper.Null;
        }

        /// <summary>
        /// A sheet without an IOptionValid counts as valid, so order in the list sets priority.
        /// </summary>
        bool TryGetValidSheet(ReferenceTargets targets, out OptionSheet sheet)
        {
            foreach (OptionSheet s in targets.Sheets)
            {
                // Choose the first valid sheet, or the first sheet without a test
                if(!s.TryGetValue(out IOptionValid valid) || valid.CheckIsValid(s))
                {
                    sheet = s;
                    return true;
                }
            }

            sheet = null;
            return false;
        }

        [System.Serializable]
        private class ReferenceTargets
        {
            public OptionReference Reference;
            public List<OptionSheet> Sheets;
        }
    }
}
