// Stands in for Unity's Localization package, namespace UnityEngine.Localization.Tables:
// table and entry references, the shared key list of a table collection, and per-locale string tables.
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization.Tables
{
    /// Names a table collection (only by name here).
    [Serializable]
    public struct TableReference
    {
        public enum Type { Empty, Name }

        [SerializeField] private string m_TableCollectionName;
        private TableReference(string name) { m_TableCollectionName = name; }

        public string TableCollectionName => m_TableCollectionName;
        public Type ReferenceType => string.IsNullOrEmpty(m_TableCollectionName) ? Type.Empty : Type.Name;

        public static implicit operator TableReference(string name) => new TableReference(name);
    }

    /// Names an entry of a table (only by key here).
    [Serializable]
    public struct TableEntryReference
    {
        [SerializeField] private string m_Key;
        private TableEntryReference(string key) { m_Key = key; }

        public string Key => m_Key;

        public static implicit operator TableEntryReference(string key) => new TableEntryReference(key);
    }

    /// The keys shared by every locale's table of one collection.
    public class SharedTableData : ScriptableObject
    {
        [Serializable]
        public class SharedTableEntry
        {
            [SerializeField] private string m_Key;
            [SerializeField] private long m_Id;
            public string Key { get => m_Key; set => m_Key = value; }
            public long Id { get => m_Id; set => m_Id = value; }
        }

        [SerializeField] private string m_TableCollectionName;
        [SerializeField] private List<SharedTableEntry> m_Entries = new List<SharedTableEntry>();

        public string TableCollectionName { get => m_TableCollectionName; set => m_TableCollectionName = value; }
        public List<SharedTableEntry> Entries => m_Entries ??= new List<SharedTableEntry>();

        public SharedTableEntry GetEntry(string key) => Entries.Find(e => e != null && e.Key == key);

        // Returns the existing entry when the key is already there; new ids follow the largest.
        public SharedTableEntry AddKey(string key)
        {
            SharedTableEntry entry = GetEntry(key);
            if (entry != null) return entry;
            long id = 0;
            foreach (SharedTableEntry e in Entries) if (e != null && e.Id > id) id = e.Id;
            entry = new SharedTableEntry { Key = key, Id = id + 1 };
            Entries.Add(entry);
            return entry;
        }
    }

    /// One locale's texts for a table collection (the texts are not serialized here).
    public class StringTable : ScriptableObject
    {
        [SerializeField] private LocaleIdentifier m_LocaleId;
        [SerializeField] private SharedTableData m_SharedData;
        private Dictionary<string, StringTableEntry> _entries;
        private Dictionary<string, StringTableEntry> Entries => _entries ??= new Dictionary<string, StringTableEntry>();

        public LocaleIdentifier LocaleIdentifier { get => m_LocaleId; set => m_LocaleId = value; }
        public SharedTableData SharedData { get => m_SharedData; set => m_SharedData = value; }
        public string TableCollectionName => SharedData != null ? SharedData.TableCollectionName : null;

        // Adds the key to the shared data (created if missing) and sets the text, replacing any.
        public StringTableEntry AddEntry(string key, string localized)
        {
            if (SharedData == null) SharedData = CreateInstance<SharedTableData>();
            SharedData.AddKey(key);
            if (!Entries.TryGetValue(key, out StringTableEntry entry))
                Entries[key] = entry = new StringTableEntry();
            entry.Value = localized;
            return entry;
        }

        public StringTableEntry GetEntry(string key)
            => key != null && Entries.TryGetValue(key, out StringTableEntry entry) ? entry : null;
    }

    public class StringTableEntry
    {
        public string Value { get; set; }
        public string LocalizedValue => Value;
    }
}
