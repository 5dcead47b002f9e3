/*
 * Shared Texture asset. Its conversion to Texture reads the stored field directly.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/TextureValue")]
    public class TextureValue : Value<Texture>
    {
        public static implicit operator Texture(TextureValue value)
        {
            return value._value;
        }
    }
}
