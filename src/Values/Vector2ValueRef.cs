/*
 * Serializable Vector2 field that holds either a fixed vector or a shared Vector2Value asset.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class Vector2ValueRef : ValueReference<Vector2, Vector2Value>
    {
        public Vector2ValueRef(Vector2 value) : base(value)
        {
        }

        public static implicit operator Vector2(Vector2ValueRef vectorRef)
        {
            // A null reference converts to Vector2.zero.
            if (vectorRef == null)
                return Vector2.zero;

            return vectorRef.GetValue;
        }
    }
}
