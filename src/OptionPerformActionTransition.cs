/*
 * Transition that takes each sheet passing the condition, performs the action on it, waits for any
 * async work the action collected, and then adds or removes the sheet in the register according to
 * the action's result.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.FSM;

namespace Rentetor.Tools.Options
{
    class OptionPerformActionTransition : TransitionView
    {
        [UnityEngine.SerializeField] OptionFlowCondition _condition;
        [UnityEngine.SerializeField] OptionActionData _action;
        [UnityEngine.SerializeField] OptionList _register;

        protected override IEnumerator GetRun()
        {
            while (_condition.TryPopValidOption(out OptionSheet sheet))
            {
                bool register = _action.Perform(sheet);
                
                // The wait is per sheet, so the register update for a sheet happens only after its
                // async work has run.
                if(_action is IOptionActionAsync asyncAction && asyncAction.TryGetAsync(out IEnumerator async))
                    yield return async;

                _register.Safe()?.Register(sheet, register);
            }
        }
    }
}
