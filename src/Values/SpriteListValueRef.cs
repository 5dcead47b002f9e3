/*
 * Serializable sprite-list field that holds either a fixed list or a shared SpriteListValue asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class SpriteListValueRef : ValueReference<List<Sprite>, SpriteListValue>
    {
        /// <summary>
        /// Copies the incoming list, so later edits to the caller's list do not change the fixed
        /// value. A null argument throws ArgumentNullException.
        /// </summary>
        public SpriteListValueRef(List<Sprite> value) : base(new List<Sprite>(value))
        {
        }

        public static implicit operator List<Sprite>(SpriteListValueRef spriteRef)
        {
            // A null reference converts to a null list.
            if (spriteRef == null)
                return null;

            return spriteRef.GetValue;
        }
    }
}
