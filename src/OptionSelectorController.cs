/*
 * Pooled UI component bound to one option sheet. The generic form finds the sheet's selector and
 * shows its value in the view. It records in an OptionList whether the sheet's selection differs
 * from the applied value. Setup subscribes to the sheet's update callback, and OnSheetChange then
 * copies the applied value into the selection before refreshing. User input goes through
 * ControllerRequestSelectValue or SelectValue, which write to the selector, refresh the view and
 * update the list. While the view or selector is being set up, _selector is briefly null, so input
 * raised during that time returns early instead of writing back.
 */
using System;
using Rentetor.Tools.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    public class OptionSelectorController : MonoBehaviour, IPoolable
    {
        /// <summary>
        /// Public entry to the virtual Setup; ResetElement passes null to unbind the controller
        /// when the pool resets it.
        /// </summary>
        public void SetSheet(OptionSheet sheet) => Setup(sheet);
        protected virtual void Setup(OptionSheet sheet) { }

        public virtual void Prepare() { }

        public virtual void ResetElement() => SetSheet(null);
    }

    public abstract class OptionSelectorController<T, TSelector> : OptionSelectorController where TSelector : OptionSelector<T>
    {
        // Serialized fields =====================================
        [SerializeField] OptionList _needApply;
        
        // Attributes ============================================
        Action _onSheetChangeCallback;
        /// <summary>
        /// Sheet whose update callback this controller is subscribed to; null when unbound.
        /// </summary>
        OptionSheet _sheet;
        /// <summary>
        /// Selector found in _sheet; also set to null on purpose during view updates to block
        /// writes back.
        /// </summary>
        TSelector _selector;

        // Virtual ===============================================
        protected abstract void Register(bool toggle);
        protected abstract void SetupSelector(OptionSheet sheet, TSelector selector);
        protected abstract T GetSelectedValue(T selectorValue);
        protected abstract void OnSelectValue(TSelector selector, T value);
        protected abstract void UpdateView(T value);

        // Class implementation ==================================
        System.Action OnSheetChangeCallback
        {
            get
            {
                _onSheetChangeCallback ??= OnSheetChange;
                return _onSheetChangeCallback;
            }
        }
        /// <summary>
        /// Adapter for events of any argument type; the argument is ignored and the value is taken
        /// from the current selection.
        /// </summary>
        protected void ControllerRequestValueSelect<U>(U _) => ControllerRequestSelectValue();
        protected void ControllerRequestSelectValue()
        {
            // Starts from the current selection (or the default, or default(T) with no selector),
            // and the subclass derives the value to select from it.
            T selectorValue = GetSelectorValue();
            T value = GetSelectedValue(selectorValue);
            SelectValue(value);
        }

        protected void SelectValue(T value)
        {
            if(_selector.IsNull())
                return;

            // Nothing happens if the value is unchanged, so an unchanged pick neither refreshes
            // the view nor touches _needApply.
            if(!_selector.SetValue(value))
                return;

            UpdateViewWithoutNotify();
            // Adds the sheet to _needApply while its selection differs from the applied value, and
            // removes it once they match.
            _needApply.Register(_sheet, _selector.NeedApply(out _, out _));
        }

        protected bool ClearValue(out T value)
        {
            value = default;
            if(_selector.IsNull())
                return false;

            if(!_selector.ClearValue(out value))
                return false;

            UpdateViewWithoutNotify();
            _needApply.Register(_sheet, _selector.NeedApply(out _, out _));
            return true;
        }

        protected void OnEnable()
        {
            // Syncs right after registering, so the view reflects the sheet as soon as the
            // controller is enabled.
            Register(true);
            OnSheetChange();
        }
        protected void OnDisable() => Register(false);

        protected override void Setup(OptionSheet sheet)
        {
            // Unsubscribes from the previous sheet before clearing state, so an old sheet cannot
            // call back into this controller.
            _sheet.Safe()?.RegisterUpdateCallback(OnSheetChangeCallback, false);
            _selector = null;
            _sheet = null;
            
            if(sheet.IsNull())
            {
                SetupSelector(sheet, null);
                return;
            }

            _sheet = sheet;
            _sheet.Safe()?.RegisterUpdateCallback(OnSheetChangeCallback, true);
            // Fills _selector directly; when the sheet has no selector, the subscription stays but
            // OnSheetChange returns early.
            if(!sheet.TryGetData(out _selector))
            {
                SetupSelector(sheet, null);
                return;
            }

            OnSheetChange();
        }

        void OnSheetChange()
        {
            if (_selector.IsNull())
                return;

            TSelector safe = _selector;
            _selector = null; // We don't want the selector to call the sheet because it will loop

            // Applied value is the most recent value, so use that while updating. Then set the SelectedValue to ensure that both are the same
            T value = safe.GetAppliedValue();
            // Only a user selection that differs is overwritten; a default selection stays
            // default. Selection 4 with applied 7 becomes 7, while a default selection with
            // applied 7 is left alone.
            if (safe.TryGetValue(out T lastSelectedValue) && !value.SafeEquals(lastSelectedValue))
                safe.SetValue(value);
            
            // Runs while _selector is null, so any SelectValue raised during setup is ignored.
            SetupSelector(_sheet, safe);

            // Re-Setup 
            _selector = safe;
            UpdateViewWithoutNotify();
        }

        void UpdateViewWithoutNotify()
        {
            // Expects _selector to be set; every caller checks it first.
            _selector.TryGetValue(out T value);
            TSelector safe = _selector; // Remove to stop callback loop
            _selector = null;
            OnSelectValue(safe, value);
            _selector = safe;
        }

        T GetSelectorValue()
        {
            if(_selector.IsNull())
                return default;

            _selector.TryGetValue(out T val);
            return val;
        }
    }

    public abstract class OptionSelectorController<T> : OptionSelectorController<T, OptionSelector<T>>
    {
        Action<T> _onSelectedValueChangeCallback;
        /// <summary>
        /// Cached so the same delegate is used when subscribing to and unsubscribing from a
        /// value-change event.
        /// </summary>
        protected Action<T> OnSelectedValueChangeCallback
        {
            get
            {
                _onSelectedValueChangeCallback ??= SelectValue;
                return _onSelectedValueChangeCallback;
            }
        }

        protected sealed override void SetupSelector(OptionSheet sheet, OptionSelector<T> selector)
        {
            // Do nothing because selector cannot update
        }
    }
}
