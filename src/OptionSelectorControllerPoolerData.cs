/*
 * Serializable pooler of selector controllers, and an option data asset whose value is one such
 * pooler, so a sheet can carry the pooler used to build its controllers.
 */
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [System.Serializable]
    public class OptionSelectorControllerPooler : BehaviourPooler<OptionSelectorController>
    {
        public OptionSelectorControllerPooler(int initialCount) : base(initialCount)
        {
        }
    }

    [CreateAssetMenu(fileName = "OptionDataSelectorControllerPoolerData.pooler.asset", menuName = "Rentetor/Tools/Options/OptionDataSelectorControllerPoolerData")]
    class OptionDataSelectorControllerPoolerData : OptionDataValue<OptionSelectorControllerPooler>
    {
    }
}
