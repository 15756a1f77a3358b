namespace Rentetor.Tools.Options
{
    using Rentetor.Tools.GUI;
    using Rentetor.Tools.Localization;
    using UnityEngine;

    /// <summary>
    /// A struct, so a copy taken from a list is independent; CreateNewId returns a modified copy
    /// and leaves the original unchanged.
    /// </summary>
    public struct SOptionDropdownData : IUniqueId
    {
        #region Unique ID
        private string ID { get; set; }
        public string UniqueId => ID;

        public SOptionDropdownData(OptionSheet sheet, OptionSelector selector, string uniqueId)
        {
            Sheet = sheet;
            Selector = selector;
            ID = uniqueId;
        }
        /// <summary>
        /// Seed data for a sheet whose selector is not known.
        /// </summary>
        public SOptionDropdownData(OptionSheet sheet) : this(sheet, null, sheet.Safe()?.UniqueId)
        {
        }
        public SOptionDropdownData CreateNewId(string uniqueId)
        {
            // Sheet and Selector are kept and only the id is changed, which lets a provider make
            // sibling entries from one seed.
            SOptionDropdownData result = this;
            result.ID = uniqueId;
            return result;
        }
        #endregion
        /// <summary>
        /// The <see cref="OptionSheet"/>that determined this <see cref="Selector"/> to become visible
        /// </summary>
        public OptionSheet Sheet { get; private set; }
        /// <summary>
        /// The <see cref="OptionSelector"/> that is currently being displayed.
        /// </summary>
        public OptionSelector Selector { get; private set; }
    }

    internal class OptionDropdownSelectable : PoolableSelectable<SOptionDropdownData, OptionDropdownSelectable>, IUniqueId
    {
        #region IUniqueId Implementation
        /// <summary>
        /// Entries are matched against saved string values by this id.
        /// </summary>
        public string UniqueId => Item.UniqueId;
        #endregion
    }
}
