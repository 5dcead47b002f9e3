/*
 * Serializable sprite field that holds either a fixed Sprite or a shared SpriteValue asset.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class SpriteValueRef : ValueReference<Sprite, SpriteValue>
    {
        public SpriteValueRef(Sprite value) : base(value)
        {
        }

        public static implicit operator Sprite(SpriteValueRef spriteRef)
        {
            // A null reference converts to a null sprite.
            if (spriteRef == null)
                return null;

            return spriteRef.GetValue;
        }
    }
}
