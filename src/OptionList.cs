/*
 * List asset of option sheets with toggled add and remove.
 */
using Rentetor.Tools.Values;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [CreateAssetMenu(fileName = "OptionSheet.list.asset", menuName = "Rentetor/Options/OptionList")]
    public class OptionList : ListValue<OptionSheet>
    {
        /// <summary>
        /// Both branches notify listeners each time, even when nothing changed: removing a sheet
        /// that is absent, or adding null or a duplicate (which AddNotNullNoDuplicate skips), still
        /// raises a change.
        /// </summary>
        public void Register(OptionSheet sheet, bool toggle)
        {
            if(!toggle)
            {
                _value?.Remove(sheet);
                CallOnValueChanged();
                return;
            }

            GetValue.AddNotNullNoDuplicate(sheet);
            CallOnValueChanged();
        }
    }
}
