/*
 * Builds localization keys for dropdown option labels from a key format and each option's
 * UniqueId. TryComputeLabel points a string handler at the configured table, or at the handler's
 * own table when the configured one does not resolve, and returns the raw key as fallback text.
 * GetKeys lists key-format candidates from the shared table's path prefixes. CreateKeys seeds the
 * string table with one entry per option offered by the sheet's dropdown provider.
 */
using System;
using System.Collections.Generic;

using Rentetor.Tools.Localization;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

namespace Rentetor.Tools.Options
{
    [CreateAssetMenu(fileName = "OptionDropdownLabelKeyProvider.provider.asset",
        menuName = "Rentetor/Options/OptionDropdownLabelKeyProvider")]
    internal class OptionDropdownLabelKeyProvider : OptionData, IOptionDropdownLabelProvider
    {
        private const string Injection = "{0}";
        private const char KeyPathSeparator = '/';

        [SerializeField]
        private TableReference _table = default;

        [SerializeField]
        private string _keyFormat;

        public bool TryComputeLabel(SOptionDropdownData data, ref Localization.LocalizedStringHandler handler, out string fallback)
        {
            TableReference tableReference = _table;
            if (tableReference.TryGetTable(out var _) == false)
            {
                tableReference = handler.GetTableReference();
            }

            // CreateKeys uses the same formatting, so seeded entries match the keys looked up
            // here.
            string key = _keyFormat.LFormatSmart(data.UniqueId);
            handler.Set(tableReference, key);
            fallback = key;
            return handler.IsValid();
        }

        private System.Collections.IEnumerable GetTables()
        {
            yield break;
        }

        private System.Collections.IEnumerable GetKeys()
        {
            // The bare placeholder is offered first, even when the shared table cannot be found.
            yield return Injection;

            SharedTableData table = null;
            if (_table.TryGetSharedTable(ref table) == false)
            {
                yield break;
            }

            HashSet<string> categories = null;
            // The using block spans the yields, so the pooled set lives until the iterator
            // finishes or is disposed.
            using (PoolableHashSet<string>.Pool(ref categories))
            {
                foreach (SharedTableData.SharedTableEntry entry in table.Entries)
                {
                    string key = entry.Key;
                    int index = key.LastIndexOf(KeyPathSeparator);

                    if (index < 0)
                    {
                        continue;
                    }

                    // Keeps the separator: a key such as menu/graphics/low gives menu/graphics/
                    // and then the candidate menu/graphics/{0}. Keys without a separator are
                    // skipped, and each prefix is offered once.
                    string category = key.Substring(0, index + 1);
                    if (categories.Add(category) == false)
                    {
                        continue;
                    }

                    yield return category + Injection;
                }
            }

        }

        private void CreateKeys(OptionSheet sheet)
        {
            if (_table.TryGetTable(out StringTable table) == false)
            {
                return;
            }

            if (sheet.TryGetValue(out IOptionDropdownProvider provider) == false)
            {
                return;
            }

            var baseData = new SOptionDropdownData(sheet);
            List<SOptionDropdownData> options = new List<SOptionDropdownData>();
            if (provider.TryFillOptions(baseData, options) == false)
            {
                return;
            }

            foreach (var option in options)
            {
                // Missing keys start with the UniqueId itself as their text.
                string key = _keyFormat.LFormatSmart(option.UniqueId);
                // An entry already in the table keeps its translated text.
                if (table.GetEntry(key) == null)
                    table.AddEntry(key, option.UniqueId);
            }

            // Both the string table and its shared data are marked dirty after the loop, even when
            // no entry was added.
            table.RentetorSetDirty();
            table.SharedData.RentetorSetDirty();
        }
    }
}
