using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;

namespace Rentetor.Tools.Localization
{
    /// <summary>
    /// A string table entry with its own variables and an optional locale override, resolved
    /// through Unity's Localization.
    /// </summary>
    [Serializable]
    public class LocalizedStringHandler
    {
        [SerializeField] private TableReference _table;
        [SerializeField] private TableEntryReference _entry;

        private Dictionary<string, IVariable> _variables;

        /// <summary>
        /// The locale to resolve in instead of the selected one; null for the selected one.
        /// </summary>
        public Locale OverrideLocale { get; set; }

        public bool IsEmpty => _table.TableCollectionName.IsNullOrEmpty() || _entry.Key.IsNullOrEmpty();

        public IVariable this[string key]
        {
            get => _variables != null && _variables.TryGetValue(key, out IVariable variable) ? variable : null;
            set => (_variables ??= new Dictionary<string, IVariable>())[key] = value;
        }

        public TableReference GetTableReference() => _table;

        public TableEntryReference GetEntryReference() => _entry;

        public void Set(TableReference table, TableEntryReference entry)
        {
            _table = table;
            _entry = entry;
        }

        public void CopyReferenceTo(LocalizedStringHandler handler) => handler.Set(_table, _entry);

        /// <summary>
        /// True when the table exists for the locale and holds the entry.
        /// </summary>
        public bool IsValid()
        {
            if (IsEmpty)
                return false;

            StringTable table = LocalizationSettings.StringDatabase.GetTable(_table, OverrideLocale);
            return table.IsNotNull() && table.GetEntry(_entry.Key) != null;
        }

        public void SetOrCreateVariable<T, TVariable>(string key, T value) where TVariable : Variable<T>, new()
        {
            if (this[key] is not TVariable variable)
                this[key] = variable = new TVariable();
            variable.Value = value;
        }

        public string GetLocalizedString()
        {
            LocalizedString localized = new LocalizedString(_table, _entry) { LocaleOverride = OverrideLocale };
            if (_variables != null)
            {
                foreach (KeyValuePair<string, IVariable> variable in _variables)
                    localized[variable.Key] = variable.Value;
            }
            return localized.GetLocalizedString();
        }
    }
}
