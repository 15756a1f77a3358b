using System.Collections;
using Rentetor.Tools;
using UnityEngine;

namespace Rentetor.Helpers.Coroutines
{
    /// <summary>
    /// Starts routines on Unity's coroutines from code that has no MonoBehaviour of its own.
    /// </summary>
    public static class CoroutineHelper
    {
        /// <summary>
        /// Runs the routines of <see cref="CoroutineHelper"/>.
        /// </summary>
        private class CoroutineRunner : MonoBehaviour { }

        private static CoroutineRunner _runner;

        private static CoroutineRunner Runner
        {
            get
            {
                if (_runner.IsNull())
                    _runner = new GameObject(nameof(CoroutineHelper)).AddComponent<CoroutineRunner>();
                return _runner;
            }
        }

        /// <summary>
        /// A routine that ends at once.
        /// </summary>
        public static IEnumerator Null
        {
            get { yield break; }
        }

        public static WaitForRentetorCoroutine StartCoroutine(IEnumerator routine)
        {
            WaitForRentetorCoroutine wait = new WaitForRentetorCoroutine() { Runner = Runner };
            wait.Coroutine = wait.Runner.StartCoroutine(Track(routine, wait));
            return wait;
        }

        /// <summary>
        /// Starts <paramref name="routine"/> and hands out what waits for its end.
        /// </summary>
        public static WaitForRentetorCoroutine StartAndWait(IEnumerator routine) => StartCoroutine(routine);

        public static bool IsNullOrStopped(this WaitForRentetorCoroutine wait) => wait == null || !wait.IsRunning;

        public static void SafeStopIfRunning(this WaitForRentetorCoroutine wait)
        {
            if (wait.IsNullOrStopped())
                return;

            wait.Runner.StopCoroutine(wait.Coroutine);
            wait.IsRunning = false;
        }

        private static IEnumerator Track(IEnumerator routine, WaitForRentetorCoroutine wait)
        {
            yield return routine;
            wait.IsRunning = false;
        }
    }

    /// <summary>
    /// Ends when the routine started through <see cref="CoroutineHelper"/> ends, so that a coroutine can yield it.
    /// </summary>
    public class WaitForRentetorCoroutine : IEnumerator
    {
        internal Coroutine Coroutine;
        internal MonoBehaviour Runner;
        private bool _running = true;

        /// <summary>
        /// False once the routine has ended, was stopped, or its runner was destroyed with it.
        /// </summary>
        public bool IsRunning
        {
            get => _running && Runner.IsNotNull();
            internal set => _running = value;
        }

        public object Current => null;

        public bool MoveNext() => IsRunning;

        public void Reset() { }
    }
}
