/*
 * Option data asset that groups other option data and acts as its own value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [CreateAssetMenu(fileName = "OptionDataGroup.option.asset", menuName = "Rentetor/Options/OptionDataGroup")]
    public class OptionDataGroup : OptionData<OptionDataGroup>, IOptionDataProvider
    {
        // Serialized fields =====================================
        [SerializeField] List<OptionData> _data;
        
        // Class implementation ==================================
        public override OptionDataGroup Value => this;

        /// <summary>
        /// Flattens the group depth first: each entry of type T is added, and any entry that is
        /// itself a provider is expanded after it. With T = OptionData and _data = [A, G(B, C)],
        /// datas receives A, G, B, C. Duplicates are kept.
        /// </summary>
        public void FillDatas<T>(ICollection<T> datas) where T : OptionData
        {
            foreach (OptionData data in _data)
            {
                if(data is T validData)
                    datas.Add(validData);

                if(data is IOptionDataProvider fillProvider)
                    fillProvider.FillDatas(datas);
            }
        }
    }
}
