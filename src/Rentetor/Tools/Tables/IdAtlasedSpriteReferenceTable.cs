/*
 * String-keyed table of atlased sprite references that replaces the inherited Dictionary with its
 * own serialized field of a concrete dictionary type.
 */
using Rentetor.Tools.Generic;
using Rentetor.Tools.Tables.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Rentetor.Tools.Tables
{
    /// <summary>
    /// Adds a Rentetor/Tables entry to the asset creation menu that creates this table.
    /// </summary>
    [CreateAssetMenu(menuName = "Rentetor/Tables/" + nameof(IdAtlasedSpriteReferenceTable), fileName = nameof(IdAtlasedSpriteReferenceTable))]
    public class IdAtlasedSpriteReferenceTable : AtlasedSpriteReferenceTable<string>
    {
        /// <summary>
        /// Closed, non-generic pair and dictionary subclasses give the serialized field a concrete
        /// type for Unity to store.
        /// </summary>
        [System.Serializable]
        private class AtlasedSpriteReferencePair : Pair<string, AssetReferenceAtlasedSprite> { }
        [System.Serializable]
        private class SerializedIdAtlasedSpriteReferenceDictionary : SerializedDictionary<string, AssetReferenceAtlasedSprite, AtlasedSpriteReferencePair> { }
        [SerializeField] private SerializedIdAtlasedSpriteReferenceDictionary _entries;
        /// <summary>
        /// Lookups go through this field, not the one declared in the generic base.
        /// </summary>
        protected override System.Collections.Generic.IDictionary<string, AssetReferenceAtlasedSprite> Dictionary => _entries;
    }
}
