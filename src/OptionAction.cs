/*
 * Declares the capability interfaces an option sheet can expose. Views look them up to find
 * optional behaviour such as validity checks, actions, coroutines, slider ranges and dropdown
 * content, as the dropdown label view does with the sheet's TryGetValue.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    public interface IOptionValid
    {
        bool CheckIsValid(OptionSheet sheet);
    }
    public interface IOptionDataProvider
    {
        void FillDatas<T>(ICollection<T> data) where T : OptionData;
    }
    public interface IOptionRefreshSelection
    {
        bool RefreshSelection(OptionSheet sheet);
    }
    public interface IOptionIgnoreParent
    {
        bool TryIgnore(OptionSheet sheet);
    }
    public interface IOptionIgnoreData
    {
        bool TryIgnore(OptionSheet sheet);
    }
    public interface IOptionAction
    {
        bool Perform(OptionSheet sheet);
    }
    public interface IOptionActionAsync
    {
        /// <summary>
        /// Returns true and a routine when the action has asynchronous work to run.
        /// </summary>
        bool TryGetAsync(out System.Collections.IEnumerator asyncRoutine);
    }
    internal interface IOptionApply
    {
        bool PerformApply(OptionSheet sheet);
    }
    internal interface IOptionRevert
    {
        bool PerformRevert(OptionSheet sheet);
    }
    public interface IOptionSlider
    {
        Vector2 Range { get; }
        int Steps { get; }
    }
    public interface IOptionDropdownProvider
    {
        bool TryFillOptions(SOptionDropdownData baseData, ICollection<SOptionDropdownData> options);
    }
    public interface IOptionDropdownLabelProvider
    {
        /// <summary>
        /// On false, the dropdown label view shows the string written to fallback as plain text
        /// instead of the localized handler.
        /// </summary>
        bool TryComputeLabel(SOptionDropdownData data, ref Localization.LocalizedStringHandler handler, out string fallback);
    }
}
