/*
 * Serializable field that holds either a fixed RectTransform or a shared RectTransformReference
 * asset, and converts straight to a RectTransform.
 */
using System;
using Rentetor.Tools.References;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class RectTransformValueRef : ValueReference<RectTransform, RectTransformReference>
    {
        public RectTransformValueRef(RectTransform value) : base(value)
        {
        }

        public static implicit operator RectTransform(RectTransformValueRef valueRef)
        {
            // Reads through SafeGetOrDefault rather than through GetValue.
            return valueRef.SafeGetOrDefault();
        }
    }
}
