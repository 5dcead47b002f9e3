/*
 * Shared Sprite asset. Its conversion to Sprite reads the stored field directly.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/SpriteValue")]
    public class SpriteValue : Value<Sprite>
    {
        public static implicit operator Sprite(SpriteValue value)
        {
            return value._value;
        }
    }
}
