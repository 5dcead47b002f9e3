/*
 * An asset that maps integer keys to sprite lists, serialized as key/value pair entries. Callers
 * pass their own list to TryFill, which appends the sprites for a key without clearing the list
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using Values;

namespace Rentetor.Tools.GUI
{
    [CreateAssetMenu(fileName = "IntSpriteSheetTable", menuName = "Rentetor/GUI/IntSpriteSheetTable")]
    public class IntSpriteSheetTable : RentetorScriptableObject
    {
        [System.Serializable] private class Entry : Pair<int, SpriteListValueRef> { }
        [System.Serializable] private class Dic : SerializedDictionary<int, SpriteListValueRef, Entry> { }

        [SerializeField] private Dic _entries;

        public bool TryFill(int key, List<Sprite> value)
        {
            // An unknown key returns false and leaves the caller's list untouched.
            if (!_entries.TryGetValue(key, out SpriteListValueRef spriteValue))
            {
                return false;
            }
            value.AddRange(spriteValue.SafeGetOrDefault());
            return true;
        }
    }
}
