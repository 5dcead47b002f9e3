/*
 * Serializable Vector4 field that holds either a fixed vector or a shared Vector4Value asset.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class Vector4ValueRef : ValueReference<Vector4, Vector4Value>
    {
        public Vector4ValueRef(Vector4 value) : base(value)
        {
        }

        public static implicit operator Vector4(Vector4ValueRef vectorRef)
        {
            // A null reference converts to Vector4.zero.
            if (vectorRef == null)
                return Vector4.zero;

            return vectorRef.GetValue;
        }
    }
}
