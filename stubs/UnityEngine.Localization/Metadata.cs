// Stands in for Unity's Localization package, namespace UnityEngine.Localization.Metadata:
// metadata attached to locales (and tables), and the attribute telling where a metadata type fits.
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization.Metadata
{
    public interface IMetadata { }

    [Flags]
    public enum MetadataType
    {
        Locale = 1,
        SharedTableData = 2,
        StringTable = 4,
        SharedStringTableEntry = 8,
        StringTableEntry = 16,
        LocalizationSettings = 32,
        All = Locale | SharedTableData | StringTable | SharedStringTableEntry | StringTableEntry | LocalizationSettings,
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class MetadataAttribute : Attribute
    {
        public MetadataType AllowedTypes { get; set; } = MetadataType.All;
    }

    [Serializable]
    public class MetadataCollection
    {
        private List<IMetadata> _entries = new List<IMetadata>();

        public List<IMetadata> MetadataEntries => _entries ??= new List<IMetadata>();

        // Ignores null and an item already in the collection.
        public void AddMetadata(IMetadata metadata)
        {
            if (metadata != null && !MetadataEntries.Contains(metadata)) MetadataEntries.Add(metadata);
        }

        public bool HasMetadata<T>() where T : IMetadata
        {
            foreach (IMetadata entry in MetadataEntries)
                if (entry is T) return true;
            return false;
        }
    }
}
