/*
 * Serializable Vector2Int field that holds either a fixed vector or a shared Vector2IntValue
 * asset.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class Vector2IntValueRef : ValueReference<Vector2Int, Vector2IntValue>
    {
        public Vector2IntValueRef(Vector2Int value) : base(value)
        {
        }

        public static implicit operator Vector2Int(Vector2IntValueRef vectorRef)
        {
            // A null reference converts to Vector2Int.zero.
            if (vectorRef == null)
                return Vector2Int.zero;

            return vectorRef.GetValue;
        }
    }
}
