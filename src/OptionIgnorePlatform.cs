using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Rentetor.Tools.Options
{
    [CreateAssetMenu(fileName = "OptionIgnorePlatform.ignore.asset", menuName = "Rentetor/Options/OptionIgnorePlatform")]
    public class OptionIgnorePlatform : OptionData<OptionIgnorePlatform>, IOptionIgnoreParent
    {
        // Serialzed fields ======================================
        [SerializeField] bool _exclude;
        [SerializeField] List<RuntimePlatform> _platforms;

        // Editor behaviour ======================================
        IEnumerable GetExcludeDropdown()
        {
            yield return new ValueDropdownItem<bool>("Includes", false);
            yield return new ValueDropdownItem<bool>("Excludes", true);
        }

        // Class implementation ==================================
        public override OptionIgnorePlatform Value => this;

        public bool TryIgnore(OptionSheet sheet) => Ignore;

        bool Ignore
        {
            get
            {
                RuntimePlatform platform = SafeEditorUtility.GetTargetPlatform();
                return _platforms.Contains(platform) == _exclude;
            }
        }

        RuntimePlatform DebugPlatform => SafeEditorUtility.GetTargetPlatform();
    }
}
