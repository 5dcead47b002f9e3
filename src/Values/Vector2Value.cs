/*
 * Scriptable asset holding a Vector2 that supports in-place addition.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/Vector2 Value")]
    public class Vector2Value : Value<Vector2>
    {
        /// <summary>
        /// Changes and returns the same asset instead of creating a new one.
        /// </summary>
        public static Vector2Value operator +(Vector2Value value, Vector2 add)
        {
            value._value += add;
            return value;
        }
    }
}
