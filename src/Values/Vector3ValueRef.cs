/*
 * Serializable Vector3 field that holds either a fixed vector or a shared Vector3Value asset.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class Vector3ValueRef : ValueReference<Vector3, Vector3Value>
    {
        public Vector3ValueRef(Vector3 value) : base(value)
        {
        }

        public static implicit operator Vector3(Vector3ValueRef vectorRef)
        {
            // A null reference converts to Vector3.zero.
            if (vectorRef == null)
                return Vector3.zero;

            return vectorRef.GetValue;
        }
    }
}
