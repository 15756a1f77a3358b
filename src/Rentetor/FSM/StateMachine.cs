using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// Ordered states: entering one runs its transitions, then registers its activators until the
    /// machine moves on to the next state (after the last, back to the first).
    /// </summary>
    public class StateMachine : MonoBehaviour
    {
        [Serializable]
        public class State
        {
            public string Name;
            public List<TransitionView> Transitions = new List<TransitionView>();
            public List<StateActivator> Activators = new List<StateActivator>();
        }

        [SerializeField] private List<State> _states = new List<State>();

        private int _current = -1;
        private bool _moving;
        private bool _requested;

        public State Current => _current < 0 ? null : _states[_current];

        private void OnEnable() => RequestNextState();

        private void OnDisable()
        {
            RegisterActivators(false);
            _current = -1;
            _moving = _requested = false;
        }

        public void RequestNextState()
        {
            if (_moving)
            {
                _requested = true;
                return;
            }
            StartCoroutine(MoveNext());
        }

        private IEnumerator MoveNext()
        {
            _moving = true;
            RegisterActivators(false);
            _current = (_current + 1) % _states.Count;
            foreach (TransitionView transition in Current.Transitions)
                yield return transition.Run();

            // A request made while the activators register is served once they all are.
            RegisterActivators(true);
            _moving = false;
            if (_requested)
            {
                _requested = false;
                RequestNextState();
            }
        }

        private void RegisterActivators(bool toggle)
        {
            if (Current == null)
                return;

            foreach (StateActivator activator in Current.Activators)
                activator.Register(this, toggle);
        }
    }
}
