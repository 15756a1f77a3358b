/*
 * Shows dropdown items taken from a pool, remembers the last item selected and forwards each
 * selection to callbacks added through RegisterSelection. Its data source and selection reference
 * are null, so the selected item is tracked in _selectedItem instead.
 */
namespace Rentetor.Tools.Options
{
    using System;
    using System.Collections.Generic;
    using Rentetor.Tools.GUI;
    using Rentetor.Tools.References;
    using Rentetor.Tools.Values;
    using UnityEngine;

    internal class OptionDropdownItemsSelector : Selector<OptionDropdownSelectable, OptionDropdownItemsSelectorItem>
    {
        #region Serialization
        [SerializeField]
        private OptionDropdownSelectorItemPooler _pooler = null;

        [Serializable]
        private class OptionDropdownSelectorItemPooler : BehaviourPooler<OptionDropdownItemsSelectorItem>
        {
            /// <summary>
            /// Serialized pooler; count is passed to the BehaviourPooler base.
            /// </summary>
            private OptionDropdownSelectorItemPooler(int count) : base(count)
            {
            }
        }
        #endregion Serialization

        #region Selection Handling
        /// <summary>
        /// The currently selected item.
        /// </summary>
        private OptionDropdownSelectable _selectedItem = default;
        /// <summary>
        /// Multicast delegate, so a callback registered twice runs twice for each selection.
        /// </summary>
        private Action<OptionDropdownSelectable> _onSelectionCallback = null;
        /// <inheritdoc/>
        public OptionDropdownSelectable GetSelectedItem() => _selectedItem;

        private List<UnityEngine.Object> _listeners = null;
        private List<UnityEngine.Object> Listeners => _listeners ??= new List<UnityEngine.Object>();

        #endregion

        #region ISelectableContainer implementation
        protected override Pooler<OptionDropdownItemsSelectorItem> Pooler => _pooler;
        protected override ListValue<OptionDropdownSelectable> DataSource => null;
        protected override Reference<OptionDropdownSelectable> SelectedItem => null;
        #endregion
        /// <summary>
        /// Stores the item before notifying, so callbacks that call GetSelectedItem already see the
        /// new one.
        /// </summary>
        protected override void OnSelected(OptionDropdownSelectable item)
        {
            _selectedItem = item;
            _onSelectionCallback?.Invoke(item);
        }
        #region IGui
        /// <summary>
        /// A true toggle adds the callback and records the listener, and a false toggle removes
        /// both. Removing a callback that was never added leaves the delegate unchanged, and
        /// List.Remove drops only the first matching listener.
        /// </summary>
        public void RegisterSelection(UnityEngine.Object listener, Action<OptionDropdownSelectable> callback, bool toggle)
        {
            if (toggle)
            {
                _onSelectionCallback += callback;
                Listeners.Add(listener);
            }
            else
            {
                Listeners.Remove(listener);
                _onSelectionCallback -= callback;
            }
        } 
        #endregion
    }
}
