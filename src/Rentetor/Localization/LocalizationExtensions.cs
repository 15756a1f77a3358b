/*
 * Helpers over Unity's Localization string tables: formatting with the invariant culture and a
 * null format read as empty, and lookups of a table reference's string table and its shared data,
 * each reporting failure through a bool instead of throwing.
 */
using System.Globalization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Rentetor.Tools.Localization
{
    public static class LocalizationExtensions
    {
        /// <summary>
        /// Puts the <paramref name="args"/> in the {0}, {1}... slots of <paramref name="format"/>.
        /// </summary>
        public static string LFormatSmart(this string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format ?? string.Empty, args);

        /// <summary>
        /// The table of the selected locale.
        /// </summary>
        public static bool TryGetTable(this TableReference reference, out StringTable table)
        {
            // An empty collection name skips the database query and ends in false.
            table = reference.TableCollectionName.IsNullOrEmpty() ? null : LocalizationSettings.StringDatabase.GetTable(reference);
            return table.IsNotNull();
        }

        public static bool TryGetSharedTable(this TableReference reference, ref SharedTableData table)
        {
            // On false the ref argument keeps whatever it held before the call.
            if (!reference.TryGetTable(out StringTable stringTable) || stringTable.SharedData.IsNull())
                return false;

            table = stringTable.SharedData;
            return true;
        }
    }
}
