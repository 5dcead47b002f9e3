// Stand-in for UnityEngine.Localization.Tables.TableReference and TableEntryReference (Unity's
// Localization package): references to a table collection (by name or Guid) and to an entry (by key or id).
using System;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableReference : IEquatable<TableReference>
    {
        public enum Type
        {
            Empty,
            Guid,
            Name
        }

        private const string GuidPrefix = "GUID:";

        [SerializeField] private string _tableCollectionName;

        public Type ReferenceType => Resolve(out _);

        public Guid TableCollectionNameGuid
        {
            get
            {
                Resolve(out var guid);
                return guid;
            }
        }

        /// <summary>The collection name; empty for a Guid or empty reference.</summary>
        public string TableCollectionName => ReferenceType == Type.Name ? _tableCollectionName : string.Empty;

        private Type Resolve(out Guid guid)
        {
            guid = Guid.Empty;
            if (string.IsNullOrEmpty(_tableCollectionName))
            {
                return Type.Empty;
            }

            if (_tableCollectionName.StartsWith(GuidPrefix, StringComparison.Ordinal)
                && Guid.TryParse(_tableCollectionName.Substring(GuidPrefix.Length), out guid))
            {
                return Type.Guid;
            }

            return Type.Name;
        }

        public static implicit operator TableReference(string tableCollectionName)
        {
            return new TableReference { _tableCollectionName = tableCollectionName };
        }

        public static implicit operator TableReference(Guid tableCollectionNameGuid)
        {
            if (tableCollectionNameGuid == Guid.Empty)
            {
                return default;
            }

            return new TableReference { _tableCollectionName = GuidPrefix + tableCollectionNameGuid.ToString("N") };
        }

        /// <summary>The name for a name reference, "GUID:" and the Guid for a Guid reference.</summary>
        public static implicit operator string(TableReference tableReference) => tableReference._tableCollectionName;

        public static implicit operator Guid(TableReference tableReference) => tableReference.TableCollectionNameGuid;

        public bool Equals(TableReference other)
        {
            var type = ReferenceType;
            if (type != other.ReferenceType)
            {
                return false;
            }

            switch (type)
            {
                case Type.Guid:
                    return TableCollectionNameGuid == other.TableCollectionNameGuid;
                case Type.Name:
                    return _tableCollectionName == other._tableCollectionName;
                default:
                    return true;
            }
        }

        public override bool Equals(object obj) => obj is TableReference other && Equals(other);

        public override int GetHashCode()
        {
            switch (ReferenceType)
            {
                case Type.Guid:
                    return TableCollectionNameGuid.GetHashCode();
                case Type.Name:
                    return _tableCollectionName.GetHashCode();
                default:
                    return 0;
            }
        }

        public static bool operator ==(TableReference a, TableReference b) => a.Equals(b);

        public static bool operator !=(TableReference a, TableReference b) => !a.Equals(b);

        public override string ToString()
        {
            switch (ReferenceType)
            {
                case Type.Guid:
                    return $"{nameof(TableReference)}({TableCollectionNameGuid})";
                case Type.Name:
                    return $"{nameof(TableReference)}({_tableCollectionName})";
                default:
                    return $"{nameof(TableReference)}(Empty)";
            }
        }
    }

    [Serializable]
    public struct TableEntryReference : IEquatable<TableEntryReference>
    {
        public enum Type
        {
            Empty,
            Name,
            Id
        }

        [SerializeField] private long _keyId;
        [SerializeField] private string _key;

        public Type ReferenceType
        {
            get
            {
                if (_keyId != SharedTableData.EmptyId)
                {
                    return Type.Id;
                }

                return string.IsNullOrEmpty(_key) ? Type.Empty : Type.Name;
            }
        }

        public long KeyId => _keyId;

        public string Key => _key;

        public static implicit operator TableEntryReference(string key)
        {
            return new TableEntryReference { _key = key };
        }

        public static implicit operator TableEntryReference(long keyId)
        {
            return new TableEntryReference { _keyId = keyId };
        }

        public static implicit operator string(TableEntryReference tableEntryReference) => tableEntryReference._key;

        public static implicit operator long(TableEntryReference tableEntryReference) => tableEntryReference._keyId;

        /// <summary>The key this reference names, looked up in the shared data for an id reference.</summary>
        public string ResolveKeyName(SharedTableData sharedData)
        {
            switch (ReferenceType)
            {
                case Type.Name:
                    return _key;
                case Type.Id:
                    return sharedData != null ? sharedData.GetKey(_keyId) : $"Key Id {_keyId}";
                default:
                    return null;
            }
        }

        public bool Equals(TableEntryReference other)
        {
            var type = ReferenceType;
            if (type != other.ReferenceType)
            {
                return false;
            }

            switch (type)
            {
                case Type.Id:
                    return _keyId == other._keyId;
                case Type.Name:
                    return _key == other._key;
                default:
                    return true;
            }
        }

        public override bool Equals(object obj) => obj is TableEntryReference other && Equals(other);

        public override int GetHashCode()
        {
            switch (ReferenceType)
            {
                case Type.Id:
                    return _keyId.GetHashCode();
                case Type.Name:
                    return _key.GetHashCode();
                default:
                    return 0;
            }
        }

        public static bool operator ==(TableEntryReference a, TableEntryReference b) => a.Equals(b);

        public static bool operator !=(TableEntryReference a, TableEntryReference b) => !a.Equals(b);

        public override string ToString()
        {
            switch (ReferenceType)
            {
                case Type.Id:
                    return $"{nameof(TableEntryReference)}({_keyId})";
                case Type.Name:
                    return $"{nameof(TableEntryReference)}({_key})";
                default:
                    return $"{nameof(TableEntryReference)}(Empty)";
            }
        }
    }
}
