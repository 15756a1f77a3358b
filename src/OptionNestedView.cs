/*
 * Shows nested sheets: it collects the sheets the parent fills into a pooled temporary list and
 * replaces the list controller's items with them.
 */
using UnityEngine;

namespace Rentetor.Tools.Options
{
    internal class OptionNestedView : OptionUiElement
    {
        [SerializeField] private OptionListController _list;

        protected override void SetUp(OptionSheet sheet)
        {
            // The list goes back to the pool when this block ends.
            using (PoolableList<OptionSheet>.Pool(out var items))
            {
                sheet.Safe()?.FillValues(items);
                _list.Safe()?.OverrideItems(items);
            }
        }
    }
}
