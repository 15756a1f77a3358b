using UnityEngine;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// Registered while its state is active; it may ask the state machine for the next state.
    /// </summary>
    public abstract class StateActivator : MonoBehaviour
    {
        private StateMachine _machine;

        internal void Register(StateMachine machine, bool toggle)
        {
            _machine = toggle ? machine : null;
            AdditionalRegister(toggle);
        }

        protected virtual void AdditionalRegister(bool toggle) { }

        protected void RequestNextState() => _machine.Safe()?.RequestNextState();
    }
}
