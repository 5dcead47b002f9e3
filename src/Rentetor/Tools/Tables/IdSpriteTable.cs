using Rentetor.Tools.Generic;
using Rentetor.Tools.Tables.Generic;
using UnityEngine;

namespace Rentetor.Tools.Tables
{
    /// <summary>
    /// Inside this namespace the name AssetTable binds to Rentetor.Tools.Tables, not Generic. Each
    /// subclass must therefore supply its own Dictionary.
    /// </summary>
    public abstract class SpriteTable<T> : AssetTable<T, Sprite> { }
    public abstract class SpriteSheetTable<T> : AssetTable<T, Values.SpriteListValue> { }

    [CreateAssetMenu(menuName = "Rentetor/Tables/" + nameof(IdSpriteTable), fileName = nameof(IdSpriteTable))]
    public class IdSpriteTable : SpriteTable<string>
    {
        [System.Serializable]
        private class SpritePair : Pair<string, Sprite> { }
        [System.Serializable]
        private class SerializedIdSpriteDictionary : SerializedDictionary<string, Sprite, SpritePair> { }
        /// <summary>
        /// Serialized storage for the id-to-sprite entries, exposed to the base table as
        /// Dictionary.
        /// </summary>
        [SerializeField] private SerializedIdSpriteDictionary _entries;
        protected override System.Collections.Generic.IDictionary<string, Sprite> Dictionary => _entries;
    }
}
