/*
 * Declares an abstract texture table and a string-keyed texture asset whose entries live in a
 * concrete serialized dictionary returned as Dictionary.
 */
using Rentetor.Tools.Generic;
using Rentetor.Tools.Tables.Generic;
using UnityEngine;

namespace Rentetor.Tools.Tables
{
    /// <summary>
    /// Inside this namespace AssetTable resolves to Rentetor.Tools.Tables, not Generic, so
    /// subclasses supply the dictionary.
    /// </summary>
    public abstract class TextureTable<T> : AssetTable<T, Texture> { }

    [CreateAssetMenu(menuName = "Rentetor/Tables/" + nameof(IdTextureTable), fileName = nameof(IdTextureTable))]
    public class IdTextureTable : TextureTable<string>
    {
        [System.Serializable]
        private class TexturePair : Pair<string, Texture> { }
        [System.Serializable]
        private class SerializedIdTextureDictionary : SerializedDictionary<string, Texture, TexturePair> { }
        [SerializeField] private SerializedIdTextureDictionary _entries;
        protected override System.Collections.Generic.IDictionary<string, Texture> Dictionary => _entries;
    }
}
