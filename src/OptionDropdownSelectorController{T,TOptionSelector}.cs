/*
 * Generic dropdown controller whose entries come from a subclass. SetupValues fills a map from
 * each OptionDropdownSelectable to its typed value, and the map's keys become the dropdown items.
 * The option value stays a string, the selected item's unique id, which OptionDropdownSelector<T>
 * converts to T when applying. Selection, open/close and view refresh follow the same steps as the
 * string-only dropdown controller.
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

    internal abstract class OptionDropdownSelectorController<T, TOptionSelector> : OptionSelectorController<string, TOptionSelector>
        where TOptionSelector : OptionDropdownSelector<T>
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

        #region Datas      
        private OptionDropdownSelectable _selected = null;
        /// <summary>
        /// Rebuilt on each SetupSelector call: keys are the shown items and values are the T each
        /// item stands for.
        /// </summary>
        private Dictionary<OptionDropdownSelectable, T> _values = null;
        private Dictionary<OptionDropdownSelectable, T> Values => _values ??= new Dictionary<OptionDropdownSelectable, T>();
        /// <summary>
        /// Fills the <paramref name="values"/> collection with the <see cref="OptionDropdownSelectable"/>s to display, each linked to its associated value.
        /// </summary>
        protected abstract void SetupValues(TOptionSelector selector, Dictionary<OptionDropdownSelectable, T> values);


        private List<OptionDropdownSelectable> _selectables = null;
        private List<OptionDropdownSelectable> Selectables => _selectables ??= new List<OptionDropdownSelectable>();
        #endregion
        #region Registrables
        /// <summary>
        /// Returns the selected item's unique id, or an empty string when nothing is selected.
        /// </summary>
        protected override string GetSelectedValue(string selectorValue)
        {
            string uniqueId = _dropdownSelector.GetSelectedItem()?.UniqueId;
            return uniqueId ?? string.Empty;
        }

        /// <summary>
        /// The reused list and map are cleared before the subclass fills the map, so no items from
        /// a previous sheet remain.
        /// </summary>
        protected override void SetupSelector(OptionSheet sheet, TOptionSelector selector)
        {
            List<OptionDropdownSelectable> selectables = Selectables;
            selectables.FreeAndClear();

            Dictionary<OptionDropdownSelectable, T> datas = Values;
            datas.Clear();

            SetupValues(selector, datas); // This is up to the concreate class.
            selectables.AddRange(datas.Keys);

            _dropdownSelector.OverrideItems(selectables);
            // Matches the selector's stored string against the item unique ids. With no value or
            // no match the first item is chosen, so SetupValues must add at least one entry.
            if (!selector.TryGetValue(out string value) || !selectables.TryGetMatchUniqueId(value, out OptionDropdownSelectable selected))
            {
                selected = selectables.First();
            }
            _dropdownSelector.Select(selected);
        }

        /// <summary>
        /// Cached delegates make a false toggle undo a true one.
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
        protected override void OnSelectValue(TOptionSelector selector, string value)
        {
            UpdateView(value);
            OnDropdownCloseButton();
        }

        protected override void UpdateView(string value)
        {
            // Falls back to the first item; First needs the list to be non-empty.
            if (!Selectables.TryGetMatchUniqueId(value, out _selected))
                _selected = Selectables.First();

            _selectionView.Safe()?.SetInstance(_selected);
        }

        #region Open/Close
        private Action _onDropdownOpenButtonCallback = null;
        /// <summary>
        /// Cached so Listen gets the same delegate instance on register and unregister.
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
