using UnityEngine;

namespace Rentetor.Tools.Localization
{
    /// <summary>
    /// Names a variable that localized strings read, as {SmartKey}.
    /// </summary>
    public class LocalizeVariableDescription : RentetorScriptableObject
    {
        [SerializeField] private string _smartKey;

        public string SmartKey => _smartKey;
    }
}
