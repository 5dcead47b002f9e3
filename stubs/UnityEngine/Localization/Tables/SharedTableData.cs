// Stand-in for UnityEngine.Localization.Tables.SharedTableData (Unity's Localization package): the keys,
// key ids and shared metadata common to every locale's table of one table collection.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Metadata;

namespace UnityEngine.Localization.Tables
{
    public class SharedTableData : ScriptableObject
    {
        /// <summary>The id no entry uses.</summary>
        public const long EmptyId = 0;

        [Serializable]
        public class SharedTableEntry
        {
            [SerializeField] private long _id;
            [SerializeField] private string _key;
            [SerializeField] private MetadataCollection _metadata = new MetadataCollection();

            public long Id
            {
                get => _id;
                internal set => _id = value;
            }

            public string Key
            {
                get => _key;
                internal set => _key = value;
            }

            public MetadataCollection Metadata
            {
                get => _metadata;
                set => _metadata = value;
            }

            public override string ToString() => $"{Id} - {Key}";
        }

        [SerializeField] private string _tableCollectionName;
        [SerializeField] private string _tableCollectionNameGuidString;
        [SerializeField] private List<SharedTableEntry> _entries = new List<SharedTableEntry>();
        [SerializeField] private MetadataCollection _metadata = new MetadataCollection();

        public List<SharedTableEntry> Entries
        {
            get => _entries;
            set => _entries = value ?? new List<SharedTableEntry>();
        }

        public string TableCollectionName
        {
            get => _tableCollectionName;
            set => _tableCollectionName = value;
        }

        /// <summary>Created on first read when none was set, as the collection's asset Guid would be.</summary>
        public Guid TableCollectionNameGuid
        {
            get
            {
                if (!Guid.TryParse(_tableCollectionNameGuidString, out var guid))
                {
                    guid = Guid.NewGuid();
                    _tableCollectionNameGuidString = guid.ToString("N");
                }

                return guid;
            }
            set => _tableCollectionNameGuidString = value.ToString("N");
        }

        public MetadataCollection Metadata
        {
            get => _metadata;
            set => _metadata = value;
        }

        public SharedTableEntry GetEntry(long id)
        {
            if (id == EmptyId)
            {
                return null;
            }

            foreach (var entry in _entries)
            {
                if (entry.Id == id)
                {
                    return entry;
                }
            }

            return null;
        }

        public SharedTableEntry GetEntry(string key)
        {
            if (key == null)
            {
                return null;
            }

            foreach (var entry in _entries)
            {
                if (entry.Key == key)
                {
                    return entry;
                }
            }

            return null;
        }

        public SharedTableEntry GetEntryFromReference(TableEntryReference tableEntryReference)
        {
            switch (tableEntryReference.ReferenceType)
            {
                case TableEntryReference.Type.Id:
                    return GetEntry(tableEntryReference.KeyId);
                case TableEntryReference.Type.Name:
                    return GetEntry(tableEntryReference.Key);
                default:
                    return null;
            }
        }

        public long GetId(string key) => GetEntry(key)?.Id ?? EmptyId;

        public string GetKey(long id) => GetEntry(id)?.Key;

        public bool Contains(long id) => GetEntry(id) != null;

        public bool Contains(string key) => GetEntry(key) != null;

        /// <summary>Adds the key with the next free id; null when the key is already there.</summary>
        public SharedTableEntry AddKey(string key)
        {
            // New ids here are one past the largest id in use; the Localization package instead
            // takes new ids from the shared data's key generator, so the ids this stub hands out
            // will not match the package's.
            long next = EmptyId;
            foreach (var entry in _entries)
            {
                next = Math.Max(next, entry.Id);
            }

            return AddKey(key, next + 1);
        }

        /// <summary>Adds the key with the given id; null when the key or the id is already used.</summary>
        public SharedTableEntry AddKey(string key, long id)
        {
            if (string.IsNullOrEmpty(key) || id == EmptyId || Contains(key) || Contains(id))
            {
                return null;
            }

            var entry = new SharedTableEntry { Id = id, Key = key };
            _entries.Add(entry);
            return entry;
        }

        public void RemoveKey(string key)
        {
            var entry = GetEntry(key);
            if (entry != null)
            {
                _entries.Remove(entry);
            }
        }

        public void RemoveKey(long id)
        {
            var entry = GetEntry(id);
            if (entry != null)
            {
                _entries.Remove(entry);
            }
        }

        public void RenameKey(string oldName, string newName)
        {
            var entry = GetEntry(oldName);
            if (entry != null && !string.IsNullOrEmpty(newName) && !Contains(newName))
            {
                entry.Key = newName;
            }
        }

        public override string ToString() => $"{TableCollectionName}(Shared Table Data)";
    }
}
