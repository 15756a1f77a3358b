/*
 * Action that, for a sheet holding an IOptionRevert value, reverts it through PerformRevert.
 */
using UnityEngine;

namespace Rentetor.Tools.Options
{
    class OptionRevertAction : OptionActionAsyncData<IOptionRevert>
    {
        protected override bool PerformAsync(OptionSheet sheet, IOptionRevert value) => value.PerformRevert(sheet);
    }
}
