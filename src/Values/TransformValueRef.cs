/*
 * Serializable field that holds either a fixed Transform or a shared TransformReference asset, and
 * converts straight to a Transform.
 */
using System;
using Rentetor.Tools.References;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class TransformValueRef : ValueReference<Transform, TransformReference>
    {
        public TransformValueRef(Transform value) : base(value)
        {
        }

        public static implicit operator Transform(TransformValueRef valueRef)
        {
            // Reads through SafeGetOrDefault rather than through GetValue.
            return valueRef.SafeGetOrDefault();
        }
    }
}
