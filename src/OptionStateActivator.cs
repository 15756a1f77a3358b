/*
 * State activator that asks the state machine for the next state as soon as its option condition
 * holds. Registering subscribes to the condition and checks it once, and each later change that
 * reports valid calls RequestNextState. Reports of invalid are ignored.
 */
using System;
using Rentetor.Tools.FSM;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    class OptionStateActivator : StateActivator
    {
        // Serialized fields =====================================
        [SerializeField] OptionFlowCondition _optionCondition;

        // Attributes ============================================
        Action<bool> _onConditionChangeCallback;

        // Class implementation ==================================
        Action<bool> OnConditionChangeCallback
        {
            get
            {
                _onConditionChangeCallback ??= OnConditionChange;
                return _onConditionChangeCallback;
            }
        }

        protected override void AdditionalRegister(bool toggle)
        {
            base.AdditionalRegister(toggle);

            _optionCondition.Listen(this, OnConditionChangeCallback, toggle);

            if (!toggle)
                return;

            // Checks at once, because the condition only reports later list changes; a missing
            // condition counts as invalid.
            OnConditionChange(_optionCondition.Safe()?.IsValid() ?? false);
        }

        void OnConditionChange(bool isValid)
        {
            if(!isValid)
                return;

            RequestNextState();
        }
    }
}
