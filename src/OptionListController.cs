/*
 * List UI controller that draws items for the sheets in an OptionList, taking item controllers and
 * separator transforms from serialized poolers.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [AddComponentMenu("Rentetor/Options/OptionListController")]
    public class OptionListController : ListUIController<OptionSheet, OptionControllerItem>
    {
        // Serialized fields =====================================
        [SerializeField] OptionList _entries;
        [SerializeField] ControllerItemPooler _pooler;
        [SerializeField] TransformPooler _separatorPooler;
        
        protected override Values.ListValue<OptionSheet> DataSource => _entries;
        protected override Pooler<OptionControllerItem> Pooler => _pooler;
        protected override Pooler<PoolableTransform> PoolerSeparator => _separatorPooler;
        /// <summary>
        /// Separators are used only when a separator pooler exists and has a prefab; with no
        /// pooler, null != null gives false.
        /// </summary>
        protected override bool UseSeparator => _separatorPooler?.Prefab != null;

        [System.Serializable]
        class ControllerItemPooler : BehaviourPooler<OptionControllerItem>
        {
            /// <summary>
            /// Serialized pooler of list item controllers; the count is passed to the base pooler.
            /// </summary>
            private ControllerItemPooler(int count) : base(count)
            {
            }
        }
    }
}
