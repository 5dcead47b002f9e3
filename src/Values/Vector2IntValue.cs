/*
 * Scriptable asset holding a Vector2Int that supports in-place addition.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/Vector2Int Value")]
    public class Vector2IntValue : Value<Vector2Int>
    {
        /// <summary>
        /// Changes and returns the same asset instead of creating a new one.
        /// </summary>
        public static Vector2IntValue operator +(Vector2IntValue value, Vector2Int add)
        {
            value._value += add;
            return value;
        }
    }
}
