/*
 * FSM condition that holds when any sheet in an OptionList contains every listed OptionData.
 * Listen subscribes this condition to the list's changes when the first callback arrives and
 * unsubscribes when the last one leaves. Each list change recomputes IsValid and passes the result
 * to every callback. TryPopValidOption lets a transition take matching sheets out of the list one
 * at a time.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.FSM;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Values;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [CreateAssetMenu(fileName = "OptionFlowCondition.condition.asset", menuName = "Rentetor/Options/OptionFlowCondition")]
    class OptionFlowCondition : FsmCondition
    {
        // Serialized fields =====================================
        [SerializeField] OptionList _register;
        /// <summary>
        /// Every entry must be present in a sheet; an empty list makes every sheet match, because
        /// Validate's loop never runs.
        /// </summary>
        [SerializeField] List<OptionData> _contains;

        // Attributes ============================================
        Action _onRegisterChangeCallback;
        /// <summary>
        /// Null exactly when no callback is attached; Listen uses this to decide when to subscribe
        /// to or unsubscribe from _register.
        /// </summary>
        Action<bool> _onConditionChangeCallback;
        List<UnityEngine.Object> _listeners;

        // Class implementation ==================================
        Action OnRegisterChangeCallback
        {
            get
            {
                // Cached so every subscribe and unsubscribe passes the same delegate instance
                // without a new allocation.
                _onRegisterChangeCallback ??= OnRegisterChange;
                return _onRegisterChangeCallback;
            }
        }

        List<UnityEngine.Object> Listeners
        {
            get
            {
                _listeners ??= new List<UnityEngine.Object>();
                return _listeners;
            }
        }

        public void Listen(UnityEngine.Object listener, Action<bool> callback, bool toggle)
        {
            if(toggle)
            {
                // Subscribes before the first callback is added, so the null check still sees the
                // state before this call.
                if(_onConditionChangeCallback == null)
                    _register.Listen(this, OnRegisterChangeCallback, true);

                _onConditionChangeCallback += callback;
                Listeners.Add(listener);
            }
            else
            {
                Listeners.Remove(listener);
                _onConditionChangeCallback -= callback;
                // A callback added twice needs two removals before the list subscription is
                // dropped.
                if(_onConditionChangeCallback == null)
                    _register.Listen(this, OnRegisterChangeCallback, false);
            }
        }

        public bool TryPopValidOption(out OptionSheet sheet)
        {
            // Takes the first passing sheet in list order and removes it from the list GetValue
            // returns; no change notification is raised.
            List<OptionSheet> options = _register.GetValue;
            for (int i = 0; i < options.Count; i++)
            {
                sheet = options[i];
                if(Validate(sheet))
                {
                    options.RemoveAt(i);
                    return true;
                }
            }

            sheet = null;
            return false;
        }

        public override bool IsValid()
        {
            // Stops at the first sheet that passes.
            foreach (OptionSheet sheet in _register.SafeGetValue())
            {
                if(Validate(sheet))
                    return true;
            }

            return false;
        }

        bool Validate(OptionSheet optionSheet)
        {
            foreach (OptionData data in _contains)
            {
                if(!optionSheet.Contains(data))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Every change re-checks the whole list rather than the sheet that changed.
        /// </summary>
        void OnRegisterChange() => _onConditionChangeCallback?.Invoke(IsValid());
    }
}
