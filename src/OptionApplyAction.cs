/*
 * Action that, for a sheet holding an IOptionApply value, applies it through PerformApply.
 */
using UnityEngine;

namespace Rentetor.Tools.Options
{
    class OptionApplyAction : OptionActionAsyncData<IOptionApply>
    {
        protected override bool PerformAsync(OptionSheet sheet, IOptionApply value) => value.PerformApply(sheet);
    }
}
