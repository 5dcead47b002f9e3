/*
 * Serializable texture field that holds either a fixed Texture or a shared TextureValue asset.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class TextureValueRef : ValueReference<Texture, TextureValue>
    {
        public TextureValueRef(Texture value) : base(value)
        {
        }

        public static implicit operator Texture(TextureValueRef textureRef)
        {
            // A null reference converts to a null texture.
            if (textureRef == null)
                return null;

            return textureRef.GetValue;
        }
    }
}
