// Stand-in for UnityEngine.Localization.Metadata (Unity's Localization package): the metadata interfaces,
// the metadata collection, the metadata attribute and the metadata types the project calls.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Metadata
{
    /// <summary>Marker for data that can be attached to locales, tables and table entries.</summary>
    public interface IMetadata
    {
    }

    /// <summary>Metadata shared by several entries, told which entries use it.</summary>
    public interface ISharedMetadata : IMetadata
    {
        void AddEntry(long keyId);

        void RemoveEntry(long keyId);
    }

    public interface IMetadataCollection
    {
        IList<IMetadata> MetadataEntries { get; }

        TObject GetMetadata<TObject>() where TObject : IMetadata;

        void GetMetadatas<TObject>(IList<TObject> foundItems) where TObject : IMetadata;

        IList<TObject> GetMetadatas<TObject>() where TObject : IMetadata;

        bool HasMetadata<TObject>() where TObject : IMetadata;

        bool Contains(IMetadata metadata);

        void AddMetadata(IMetadata md);

        bool RemoveMetadata(IMetadata md);
    }

    [Flags]
    public enum MetadataType
    {
        Locale = 1,
        SharedTableData = 2,
        StringTable = 4,
        AssetTable = 8,
        StringTableEntry = 16,
        AssetTableEntry = 32,
        SharedStringTableEntry = 64,
        SharedAssetTableEntry = 128,
        LocalizationSettings = 256,
        AllTables = StringTable | AssetTable,
        AllTableEntries = StringTableEntry | AssetTableEntry,
        AllSharedTableEntries = SharedStringTableEntry | SharedAssetTableEntry,
        All = Locale | SharedTableData | AllTables | AllTableEntries | AllSharedTableEntries | LocalizationSettings
    }

    /// <summary>Says where a metadata type may be added (read by the inspector only).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class MetadataAttribute : Attribute
    {
        public string MenuItem { get; set; }

        public bool AllowMultiple { get; set; } = true;

        public MetadataType AllowedTypes { get; set; } = MetadataType.All;
    }

    /// <summary>An ordered list of metadata, searched by type.</summary>
    [Serializable]
    public class MetadataCollection : IMetadataCollection
    {
        [SerializeReference] private List<IMetadata> _items = new List<IMetadata>();

        public IList<IMetadata> MetadataEntries => _items;

        public bool HasData => _items.Count > 0;

        public TObject GetMetadata<TObject>() where TObject : IMetadata
        {
            foreach (var item in _items)
            {
                if (item is TObject found)
                {
                    return found;
                }
            }

            return default;
        }

        public void GetMetadatas<TObject>(IList<TObject> foundItems) where TObject : IMetadata
        {
            foreach (var item in _items)
            {
                if (item is TObject found)
                {
                    foundItems.Add(found);
                }
            }
        }

        public IList<TObject> GetMetadatas<TObject>() where TObject : IMetadata
        {
            var found = new List<TObject>();
            GetMetadatas(found);
            return found;
        }

        public bool HasMetadata<TObject>() where TObject : IMetadata => GetMetadata<TObject>() != null;

        public bool Contains(IMetadata metadata) => metadata != null && _items.Contains(metadata);

        public void AddMetadata(IMetadata md)
        {
            if (md != null)
            {
                _items.Add(md);
            }
        }

        public bool RemoveMetadata(IMetadata md) => md != null && _items.Remove(md);
    }

    /// <summary>
    /// Metadata held once by a table and registered for each entry that uses it; an entry is tagged
    /// when its key id is registered.
    /// </summary>
    [Serializable]
    public abstract class SharedTableEntryMetadata : IMetadata, ISerializationCallbackReceiver
    {
        [SerializeField] private List<long> _entries = new List<long>();
        private HashSet<long> _entriesLookup = new HashSet<long>();

        internal int Count => _entriesLookup.Count;

        internal bool IsEmpty => _entriesLookup.Count == 0;

        internal bool IsRegistered(TableEntry entry) => entry != null && _entriesLookup.Contains(entry.KeyId);

        internal void Register(TableEntry entry)
        {
            if (entry != null)
            {
                _entriesLookup.Add(entry.KeyId);
            }
        }

        internal void Unregister(TableEntry entry)
        {
            if (entry != null)
            {
                _entriesLookup.Remove(entry.KeyId);
            }
        }

        public void OnBeforeSerialize()
        {
            _entries.Clear();
            _entries.AddRange(_entriesLookup);
        }

        public void OnAfterDeserialize()
        {
            _entriesLookup = new HashSet<long>(_entries ?? new List<long>());
        }
    }

    /// <summary>Marks a string table entry as a Smart String.</summary>
    [Serializable]
    [Metadata(AllowedTypes = MetadataType.StringTableEntry)]
    public class SmartFormatTag : SharedTableEntryMetadata
    {
    }

    [Serializable]
    [Metadata(AllowedTypes = MetadataType.All, AllowMultiple = false)]
    public class Comment : IMetadata
    {
        [SerializeField] private string _commentText = "Comment Text";

        public string CommentText
        {
            get => _commentText;
            set => _commentText = value;
        }
    }

    /// <summary>Marks an entry to be left out of exports (read by the editor tools).</summary>
    [Serializable]
    [Metadata(AllowedTypes = MetadataType.AllTableEntries | MetadataType.AllSharedTableEntries, AllowMultiple = false)]
    public class ExcludeEntryFromExport : IMetadata
    {
    }
}
