// Stand-in for UnityEngine.Localization.Tables.LocalizationTable, DetailedLocalizationTable<TEntry> and
// TableEntry (Unity's Localization package): one locale's table of a collection, its entries by key id,
// and the metadata of the table and of each entry.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Localization.Metadata;

namespace UnityEngine.Localization.Tables
{
    public abstract class LocalizationTable : ScriptableObject, IMetadataCollection
    {
        [SerializeField] private LocaleIdentifier _localeId;
        [SerializeField] private SharedTableData _sharedData;
        [SerializeField] private MetadataCollection _metadata = new MetadataCollection();

        public LocaleIdentifier LocaleIdentifier
        {
            get => _localeId;
            set => _localeId = value;
        }

        public SharedTableData SharedData
        {
            get => _sharedData;
            set => _sharedData = value;
        }

        public string TableCollectionName => _sharedData != null ? _sharedData.TableCollectionName : null;

        public IList<IMetadata> MetadataEntries => _metadata.MetadataEntries;

        public TObject GetMetadata<TObject>() where TObject : IMetadata => _metadata.GetMetadata<TObject>();

        public void GetMetadatas<TObject>(IList<TObject> foundItems) where TObject : IMetadata => _metadata.GetMetadatas(foundItems);

        public IList<TObject> GetMetadatas<TObject>() where TObject : IMetadata => _metadata.GetMetadatas<TObject>();

        public bool HasMetadata<TObject>() where TObject : IMetadata => _metadata.HasMetadata<TObject>();

        public bool Contains(IMetadata metadata) => _metadata.Contains(metadata);

        public void AddMetadata(IMetadata md) => _metadata.AddMetadata(md);

        public bool RemoveMetadata(IMetadata md) => _metadata.RemoveMetadata(md);

        /// <summary>The id of the key in the shared data, added there when asked and missing.</summary>
        protected long FindKeyId(string key, bool addKey)
        {
            if (_sharedData == null)
            {
                throw new InvalidOperationException($"The table \"{name}\" has no SharedTableData.");
            }

            var id = _sharedData.GetId(key);
            if (id == SharedTableData.EmptyId && addKey)
            {
                id = _sharedData.AddKey(key).Id;
            }

            return id;
        }

        internal bool Matches(TableReference reference)
        {
            if (_sharedData == null)
            {
                return false;
            }

            switch (reference.ReferenceType)
            {
                case TableReference.Type.Name:
                    return _sharedData.TableCollectionName == reference.TableCollectionName;
                case TableReference.Type.Guid:
                    return _sharedData.TableCollectionNameGuid == reference.TableCollectionNameGuid;
                default:
                    return false;
            }
        }

        public override string ToString() => $"{TableCollectionName}({LocaleIdentifier})";
    }

    public abstract class DetailedLocalizationTable<TEntry> : LocalizationTable, IDictionary<long, TEntry>
        where TEntry : TableEntry
    {
        /// <summary>
        /// The entries are kept only in this dictionary, which Unity does not serialize. The
        /// package's tables also keep their entries in a serialized list and rebuild the lookup
        /// from it, so entries added here are not saved with the table asset.
        /// </summary>
        private readonly Dictionary<long, TEntry> _tableEntries = new Dictionary<long, TEntry>();

        /// <summary>A new entry of this table's entry type, not yet added.</summary>
        public abstract TEntry CreateTableEntry();

        public TEntry AddEntry(string key, string localized) => AddEntry(FindKeyId(key, true), localized);

        public TEntry AddEntry(long keyId, string localized)
        {
            if (keyId == SharedTableData.EmptyId)
            {
                throw new ArgumentException("Key Id can not be empty.", nameof(keyId));
            }

            if (_tableEntries.TryGetValue(keyId, out var entry))
            {
                entry.Data.Localized = localized;
                return entry;
            }

            entry = CreateTableEntry();
            entry.Table = this;
            entry.Data.Id = keyId;
            entry.Data.Localized = localized;
            _tableEntries[keyId] = entry;
            return entry;
        }

        public TEntry AddEntryFromReference(TableEntryReference entryReference, string localized)
        {
            switch (entryReference.ReferenceType)
            {
                case TableEntryReference.Type.Id:
                    return AddEntry(entryReference.KeyId, localized);
                case TableEntryReference.Type.Name:
                    return AddEntry(entryReference.Key, localized);
                default:
                    throw new ArgumentException("Can not add an entry from an empty reference.", nameof(entryReference));
            }
        }

        public bool RemoveEntry(long keyId) => _tableEntries.Remove(keyId);

        public TEntry GetEntry(string key)
        {
            if (SharedData == null)
            {
                return null;
            }

            return GetEntry(SharedData.GetId(key));
        }

        public TEntry GetEntry(long keyId) => _tableEntries.TryGetValue(keyId, out var entry) ? entry : null;

        public TEntry GetEntryFromReference(TableEntryReference entryReference)
        {
            switch (entryReference.ReferenceType)
            {
                case TableEntryReference.Type.Id:
                    return GetEntry(entryReference.KeyId);
                case TableEntryReference.Type.Name:
                    return GetEntry(entryReference.Key);
                default:
                    return null;
            }
        }

        public TEntry this[long key]
        {
            get => _tableEntries[key];
            set
            {
                if (value == null)
                {
                    _tableEntries.Remove(key);
                    return;
                }

                value.Table = this;
                value.Data.Id = key;
                _tableEntries[key] = value;
            }
        }

        public TEntry this[string key]
        {
            get => GetEntry(key);
            set => this[FindKeyId(key, true)] = value;
        }

        public ICollection<long> Keys => _tableEntries.Keys;

        public ICollection<TEntry> Values => _tableEntries.Values;

        public int Count => _tableEntries.Count;

        public bool IsReadOnly => false;

        public void Add(long keyId, TEntry value) => this[keyId] = value;

        public void Add(KeyValuePair<long, TEntry> item) => this[item.Key] = item.Value;

        public bool ContainsKey(long keyId) => _tableEntries.ContainsKey(keyId);

        public bool Contains(KeyValuePair<long, TEntry> item) => _tableEntries.TryGetValue(item.Key, out var entry) && entry == item.Value;

        public bool Remove(long keyId) => _tableEntries.Remove(keyId);

        public bool Remove(KeyValuePair<long, TEntry> item) => Contains(item) && _tableEntries.Remove(item.Key);

        public bool TryGetValue(long keyId, out TEntry value) => _tableEntries.TryGetValue(keyId, out value);

        public void Clear() => _tableEntries.Clear();

        public void CopyTo(KeyValuePair<long, TEntry>[] array, int arrayIndex)
        {
            foreach (var pair in _tableEntries)
            {
                array[arrayIndex++] = pair;
            }
        }

        public IEnumerator<KeyValuePair<long, TEntry>> GetEnumerator() => _tableEntries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One entry of a locale's table: the key id, the localized value and the entry's metadata.</summary>
    public class TableEntry : IMetadataCollection
    {
        internal class EntryData
        {
            public long Id;
            public string Localized;
            public MetadataCollection Metadata = new MetadataCollection();
        }

        internal EntryData Data { get; } = new EntryData();

        public LocalizationTable Table { get; internal set; }

        public SharedTableData.SharedTableEntry SharedEntry => Table != null && Table.SharedData != null ? Table.SharedData.GetEntry(KeyId) : null;

        public string Key
        {
            get => SharedEntry?.Key;
            set
            {
                var shared = Table != null ? Table.SharedData : null;
                if (shared != null && SharedEntry != null)
                {
                    shared.RenameKey(SharedEntry.Key, value);
                }
            }
        }

        public long KeyId => Data.Id;

        public string LocalizedValue => Data.Localized;

        public IList<IMetadata> MetadataEntries => Data.Metadata.MetadataEntries;

        public TObject GetMetadata<TObject>() where TObject : IMetadata => Data.Metadata.GetMetadata<TObject>();

        public void GetMetadatas<TObject>(IList<TObject> foundItems) where TObject : IMetadata => Data.Metadata.GetMetadatas(foundItems);

        public IList<TObject> GetMetadatas<TObject>() where TObject : IMetadata => Data.Metadata.GetMetadatas<TObject>();

        public bool HasMetadata<TObject>() where TObject : IMetadata => Data.Metadata.HasMetadata<TObject>();

        public bool Contains(IMetadata metadata) => Data.Metadata.Contains(metadata);

        public void AddMetadata(IMetadata md) => Data.Metadata.AddMetadata(md);

        public bool RemoveMetadata(IMetadata md) => Data.Metadata.RemoveMetadata(md);

        /// <summary>
        /// Adds metadata held by the table and shared with other entries: the table keeps one instance
        /// and registers this entry with it.
        /// </summary>
        public void AddSharedMetadata(SharedTableEntryMetadata md)
        {
            if (md == null)
            {
                return;
            }

            if (!Data.Metadata.Contains(md))
            {
                Data.Metadata.AddMetadata(md);
            }

            if (Table != null && !Table.Contains(md))
            {
                Table.AddMetadata(md);
            }

            md.Register(this);
        }

        /// <summary>Removes shared metadata from this entry; the table drops it once no entry uses it.</summary>
        public void RemoveSharedMetadata(SharedTableEntryMetadata md)
        {
            if (md == null)
            {
                return;
            }

            Data.Metadata.RemoveMetadata(md);
            md.Unregister(this);

            if (md.IsEmpty && Table != null)
            {
                Table.RemoveMetadata(md);
            }
        }

        /// <summary>Tags the entry with the table's instance of TShared, created when the table has none.</summary>
        protected void AddTagMetadata<TShared>() where TShared : SharedTableEntryMetadata, new()
        {
            TShared tag = Table != null ? Table.GetMetadata<TShared>() : null;
            tag ??= new TShared();
            AddSharedMetadata(tag);
        }

        protected void RemoveTagMetadata<TShared>() where TShared : SharedTableEntryMetadata
        {
            TShared tag;
            while ((tag = Data.Metadata.GetMetadata<TShared>()) != null)
            {
                RemoveSharedMetadata(tag);
            }
        }

        protected bool HasTagMetadata<TShared>() where TShared : SharedTableEntryMetadata => Data.Metadata.HasMetadata<TShared>();

        public override string ToString() => $"{KeyId} - {LocalizedValue}";
    }
}
