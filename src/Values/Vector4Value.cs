/*
 * Scriptable asset holding a Vector4 that supports in-place addition.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/Vector4 Value")]
    public class Vector4Value : Value<Vector4>
    {
        /// <summary>
        /// Changes and returns the same asset instead of creating a new one.
        /// </summary>
        public static Vector4Value operator +(Vector4Value value, Vector4 add)
        {
            value._value += add;
            return value;
        }
    }
}
