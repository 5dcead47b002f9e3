/*
 * Sprite table asset keyed by integers. Its entries live in a serialized dictionary field, which
 * is handed to the base class through the Dictionary override.
 */
using System.Collections.Generic;
using Rentetor.Tools.Tables;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    [CreateAssetMenu(fileName = "IntSpriteTable", menuName = "Rentetor/GUI/IntSpriteTable")]
    public class IntSpriteTable : SpriteTable<int>
    {
        [SerializeField]
        private Dic _entries;

        protected override IDictionary<int, Sprite> Dictionary => _entries;

        [System.Serializable]
        private class Entry : Pair<int, Sprite> { }

        /// <summary>
        /// Closes the generic dictionary over int, Sprite and the entry type so the serialized
        /// field has a concrete, non-generic type.
        /// </summary>
        [System.Serializable]
        private class Dic : SerializedDictionary<int, Sprite, Entry> { }
    }
}
