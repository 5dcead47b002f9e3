/*
 * Scriptable asset holding a Vector3 that supports in-place addition.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/Vector3 Value")]
    public class Vector3Value : Value<Vector3>
    {
        /// <summary>
        /// Changes and returns the same asset instead of creating a new one.
        /// </summary>
        public static Vector3Value operator +(Vector3Value value, Vector3 add)
        {
            value._value += add;
            return value;
        }
    }
}
