/*
 * Generic tables for sprites, sprite lists, textures and atlased sprite references, plus the
 * generic bases they build on, each backed by a serialized dictionary exposed as Dictionary. The
 * ValueTable here calls OnTableChange after Unity deserializes it, so subclasses can rebuild
 * derived data.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

namespace Rentetor.Tools.Tables.Generic
{
    public class AtlasedSpriteReferenceTable<T> : AssetReferenceTable<T, AssetReferenceAtlasedSprite> { }
    public class SpriteTable<T> : AssetTable<T, Sprite> { }
    public class SpriteSheetTable<T> : AssetTable<T, Values.SpriteListValue> { }
    public class TextureTable<T> : AssetTable<T, Texture> { }
    public class ValueTable<TKey, TValue> : Rentetor.Tools.Tables.ValueTable<TKey, TValue>, ISerializationCallbackReceiver
    {
        /// <summary>
        /// FormerlySerializedAs lets data saved under the older field names _values or _value load
        /// into _entries.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_values"), FormerlySerializedAs("_value")] private Rentetor.Tools.Generic.SerializedDictionary<TKey, TValue> _entries;
        protected override System.Collections.Generic.IDictionary<TKey, TValue> Dictionary => _entries;
        /// <summary>
        /// Empty by default; IdValueTable overrides it to drop its id lookup map.
        /// </summary>
        protected virtual void OnTableChange() { }

        /// <summary>
        /// The entries change only when Unity writes them (loading, inspector edits), so that is
        /// when the caches are discarded.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize() { }
        void ISerializationCallbackReceiver.OnAfterDeserialize() => OnTableChange();
    }

    /// <summary>
    /// Keys map to Addressables asset references, stored in a serialized dictionary.
    /// </summary>
    public class AssetReferenceTable<TKey, TAsset> : Rentetor.Tools.Tables.AssetReferenceTable<TKey, TAsset> where TAsset : AssetReference
    {
        [SerializeField] private Rentetor.Tools.Generic.SerializedDictionary<TKey, TAsset> _entries;
        protected override System.Collections.Generic.IDictionary<TKey, TAsset> Dictionary => _entries;
    }
    /// <summary>
    /// Keys map directly to Unity objects held in the serialized dictionary.
    /// </summary>
    public class AssetTable<TKey, TAsset> : Rentetor.Tools.Tables.AssetTable<TKey, TAsset> where TAsset : Object
    {
        [SerializeField] private Rentetor.Tools.Generic.SerializedDictionary<TKey, TAsset> _entries;
        protected override System.Collections.Generic.IDictionary<TKey, TAsset> Dictionary => _entries;
    }
}
