/*
 * Metadata that lets a locale appear in option lists only while debug is active.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;

namespace Rentetor.Tools.Options
{
    [System.Serializable]
    [Metadata(AllowedTypes = MetadataType.Locale)]
    public class ShowInDebugOnly : IMetadata { }
}
