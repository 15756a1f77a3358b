/*
 * Defines option actions that run against a sheet and report whether the sheet should be
 * registered, plus an async variant that collects work to wait on. OptionActionAsyncData seals
 * Perform: each call runs PerformAsync and keeps any async object it returns. A later TryGetAsync
 * turns the kept objects into one routine and forgets them. The generic form pulls a value of type
 * T from the sheet, hands it to the subclass, and keeps the value itself as the wait when it is
 * async. TryCallOptionCallback runs an action only on a non-null sheet that contains it.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    public abstract class OptionActionData : OptionData, IOptionAction
    {
        public abstract bool Perform(OptionSheet sheet);
    }

    public abstract class OptionActionAsyncData : OptionActionData, IOptionActionAsync
    {
        // Attributes ============================================
        List<IOptionActionAsync> _waits;

        // Class implementation ==================================
        List<IOptionActionAsync> Waits
        {
            get
            {
                // Created on the first Add, so a null _waits means no Perform since the last
                // TryGetAsync has returned anything to wait on.
                _waits ??= new List<IOptionActionAsync>();
                return _waits;
            }
        }

        public bool TryGetAsync(out IEnumerator asyncRoutine)
        {
            asyncRoutine = null;
            if(_waits == null)
                return false;

            asyncRoutine = GetWaitRoutine();
            // Cleared only after the routine is built; GetWaitRoutine queries every waiter at once
            // rather than lazily, so the next batch starts empty.
            _waits = null;
            return true;
        }

        IEnumerator GetWaitRoutine()
        {
            List<IEnumerator> waits = new List<IEnumerator>();
            // Walks backwards, so the routine runs the waits newest first: waits added as A, B, C
            // run as C, B, A.
            for (int i = _waits.Count - 1; i >= 0; i--)
            {
                IOptionActionAsync waiter = _waits[i];
                if(waiter.TryGetAsync(out IEnumerator wait))
                    waits.Add(wait);
                else
                    _waits.RemoveAt(i);
            }

            return Wait(waits);
        }

        IEnumerator Wait(List<IEnumerator> waits)
        {
            foreach (IEnumerator wait in waits)
            {
                yield return wait;
            }
        }

        public sealed override bool Perform(OptionSheet sheet)
        {
            bool register = PerformAsync(sheet, out IOptionActionAsync wait);
            if(wait != null)
                Waits.Add(wait);
            
            return register;
        }

        protected abstract bool PerformAsync(OptionSheet sheet, out IOptionActionAsync data);
    }

    public abstract class OptionActionAsyncData<T> : OptionActionAsyncData
    {
        protected abstract bool PerformAsync(OptionSheet sheet, T data);

        protected override bool PerformAsync(OptionSheet sheet, out IOptionActionAsync data)
        {
            data = null;
            if (!sheet.TryGetValue(out T value))
                return false;

            bool register = PerformAsync(sheet, value);
            // The value's routine is asked for only when the waits are gathered, since asking may
            // consume it; a value with no pending work is dropped then.
            if(value is IOptionActionAsync valueAsync)
                data = valueAsync;

            return register;
        }
    }

    public static class OptionActionExtensions
    {
        public static bool TryCallOptionCallback<T>(this OptionSheet sheet, T callback) where T : IOptionAction
        {
            if(sheet.IsNull() || !sheet.Contains(callback))
                return false;

            return callback.Perform(sheet);
        }
    }
}
