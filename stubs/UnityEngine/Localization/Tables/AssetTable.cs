// Stand-in for UnityEngine.Localization.Tables.AssetTable and AssetTableEntry (Unity's Localization
// package): a locale's assets, each entry naming an Addressables key (Guid) or holding an override asset.
using UnityEngine.AddressableAssets;

namespace UnityEngine.Localization.Tables
{
    public class AssetTable : DetailedLocalizationTable<AssetTableEntry>
    {
        public override AssetTableEntry CreateTableEntry() => new AssetTableEntry();

        /// <summary>The asset of the entry, or null when the entry is missing or empty.</summary>
        public TObject GetAsset<TObject>(TableEntryReference entryReference) where TObject : Object
        {
            var entry = GetEntryFromReference(entryReference);
            return entry != null ? entry.GetAsset<TObject>() : null;
        }
    }

    public class AssetTableEntry : TableEntry
    {
        private Object _assetOverride;

        /// <summary>The Addressables key of the asset.</summary>
        public string Guid
        {
            get => Data.Localized;
            set => Data.Localized = value;
        }

        public bool IsEmpty => string.IsNullOrEmpty(Guid) && _assetOverride == null;

        /// <summary>Uses this asset instead of loading the entry's Guid.</summary>
        public void SetAssetOverride<T>(T asset) where T : Object
        {
            _assetOverride = asset;
        }

        internal TObject GetAsset<TObject>() where TObject : Object
        {
            if (_assetOverride != null)
            {
                return _assetOverride as TObject;
            }

            if (string.IsNullOrEmpty(Guid))
            {
                return null;
            }

            return Addressables.LoadAssetAsync<TObject>(Guid).WaitForCompletion();
        }
    }
}
