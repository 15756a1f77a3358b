/*
 * Shows a string option as a dropdown. SetupSelector asks the sheet's IOptionDropdownProvider for
 * entries, wraps each as an OptionDropdownSelectable, gives them to the dropdown and selects the
 * one whose unique id matches the selector's current value. Picks made in the dropdown go to
 * ControllerRequestValueSelect. OnSelectValue then refreshes the shown item and closes the list.
 * The option value is always the selected item's unique id.
 */
namespace Rentetor.Tools.Options
{
    using Rentetor.Tools.GUI;
    using Rentetor.Tools.ValueTarget;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;
    using UnityEngine.Events;

    internal class OptionDropdownSelectorController : OptionSelectorController<string, OptionDropdownSelector>
    {
        #region Serialization
        [SerializeField]
        private OptionDropdownItemUI _selectionView = null;

        [SerializeField]
        private OptionDropdownItemsSelector _dropdownSelector = null;

        [SerializeField]
        private LButton _dropdownOpenButton = null;
        [SerializeField]
        private LButton _dropdownCloseButton = null;

       
        [SerializeField]
        private BoolTarget _dropdownIsOpen = null;
        #endregion

        #region GUI
        private OptionDropdownSelectable _selected = null;
        private List<SOptionDropdownData> _datas = null;
        private List<SOptionDropdownData> Datas => _datas ??= new List<SOptionDropdownData>();
        private List<OptionDropdownSelectable> _selectables = null;
        private List<OptionDropdownSelectable> Selectables => _selectables ??= new List<OptionDropdownSelectable>();
        #endregion
        #region Registrables
        /// <summary>
        /// Returns the selected item's unique id, or an empty string when nothing is selected;
        /// selectorValue is not used.
        /// </summary>
        protected override string GetSelectedValue(string selectorValue)
        {
            string uniqueId = _dropdownSelector.GetSelectedItem()?.UniqueId;
            return uniqueId ?? string.Empty;
        }
        
        /// <summary>
        /// Both lists are reused across calls, so they are emptied first. A null sheet, a sheet
        /// without a provider, or a provider returning false ends setup before the dropdown's items
        /// are replaced.
        /// </summary>
        protected override void SetupSelector(OptionSheet sheet, OptionDropdownSelector selector)
        {
            List<OptionDropdownSelectable> selectables = Selectables;
            selectables.FreeAndClear();

            List<SOptionDropdownData> datas = Datas;
            datas.Clear();
            // The seed data carries the sheet, the selector and the sheet's id as a starting id
            // for the provider to derive entries from.
            if (sheet.IsNull() || !sheet.TryGetValue(out IOptionDropdownProvider provider) || !provider.TryFillOptions(new SOptionDropdownData(sheet, selector, sheet.UniqueId), datas))
                return;

            

            foreach (var data in datas)
            {
                OptionDropdownSelectable item = OptionDropdownSelectable.Get(data);
                selectables.Add(item);
            }

            _dropdownSelector.OverrideItems(selectables);
            // Example: with items whose ids are Low and High, a stored High selects High, while a
            // stored Ultra or no stored value falls back to the first item. First needs the list
            // to be non-empty.
            if (!selector.TryGetValue(out string value) || !selectables.TryGetMatchUniqueId(value, out OptionDropdownSelectable selected))
            {
                selected = selectables.First();
            }
            _dropdownSelector.Select(selected);

        }

        /// <summary>
        /// The same cached delegates are passed for on and off, so a false toggle undoes a true
        /// one.
        /// </summary>
        protected override void Register(bool toggle)
        {
            _dropdownSelector.Safe()?.RegisterSelection(this, this.ControllerRequestValueSelect, toggle);
            _dropdownOpenButton.Listen(OnDropdownOpenButtonCallback, toggle);
            _dropdownCloseButton.Listen(OnDropdownCloseButtonCallback, toggle);
        }
        #endregion

        #region Update GUI
        /// <summary>
        /// Choosing a value also closes the dropdown.
        /// </summary>
        protected override void OnSelectValue(OptionDropdownSelector selector, string value)
        {
            UpdateView(value);
            OnDropdownCloseButton();
        }

        protected override void UpdateView(string value)
        {
            // An unmatched value shows the first item, or null when the list is empty.
            if (!Selectables.TryGetMatchUniqueId(value, out _selected))
                _selected = Selectables.FirstOrDefault();

            _selectionView.Safe()?.SetInstance(_selected);
        }

        #region Open/Close
        private Action _onDropdownOpenButtonCallback = null;
        /// <summary>
        /// Cached so the same delegate instance reaches Listen on register and unregister, with no
        /// new allocation per call.
        /// </summary>
        private Action OnDropdownOpenButtonCallback => _onDropdownOpenButtonCallback ??= OnDropdownOpenButton;
        private void OnDropdownOpenButton()
        {
            _dropdownIsOpen.SafeSetValue(true);
        }

        private Action _onDropdownCloseButtonCallback = null;
        private Action OnDropdownCloseButtonCallback => _onDropdownCloseButtonCallback ??= OnDropdownCloseButton;
        private void OnDropdownCloseButton()
        {
            _dropdownIsOpen.SafeSetValue(false);
        }
        #endregion Open/Close
        #endregion
    }
}
