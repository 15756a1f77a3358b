/*
 * Empty serializable metadata marker that Unity Localization allows only on Locale assets.
 */
namespace Rentetor.Tools.Options 
{
    using UnityEngine.Localization.Metadata;
    using UnityEngine;

    [Metadata(AllowedTypes = MetadataType.Locale)]
    [System.Serializable]
    public class HideLocaleInOption : IMetadata
    {
    }
}
