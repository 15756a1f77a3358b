using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// Work that runs, to its end, when the state machine enters the state holding it.
    /// </summary>
    public abstract class TransitionView : MonoBehaviour
    {
        protected abstract IEnumerator GetRun();

        public IEnumerator Run() => GetRun();
    }
}
