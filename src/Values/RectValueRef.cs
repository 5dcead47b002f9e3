/*
 * Serializable Rect field that holds either a fixed rect or a shared RectValue asset.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class RectValueRef : ValueReference<Rect, RectValue>
    {
        public RectValueRef(Rect value) : base(value)
        {
        }

        public static implicit operator Rect(RectValueRef valueRef)
        {
            // Reads through SafeGetOrDefault rather than through GetValue.
            return valueRef.SafeGetOrDefault();
        }
    }
}
