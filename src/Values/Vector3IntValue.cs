/*
 * Scriptable asset holding a Vector3Int that supports in-place addition and setting all
 * components.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/Vector3Int Value")]
    public class Vector3IntValue : Value<Vector3Int>
    {
        /// <summary>
        /// Changes and returns the same asset instead of creating a new one.
        /// </summary>
        public static Vector3IntValue operator +(Vector3IntValue value, Vector3Int add)
        {
            value._value += add;
            return value;
        }
        /// <summary>
        /// Overwrites all three components of the stored vector at once.
        /// </summary>
        public void Set(int x, int y, int z) => this._value.Set(x, y, z);
    }
}
