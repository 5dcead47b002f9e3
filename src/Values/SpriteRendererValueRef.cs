/*
 * Serializable field that holds either a fixed SpriteRenderer or a shared SpriteRendererReference
 * asset, and converts straight to a SpriteRenderer.
 */
using System;
using Rentetor.Tools.References;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class SpriteRendererValueRef : ValueReference<SpriteRenderer, SpriteRendererReference>
    {
        public SpriteRendererValueRef(SpriteRenderer value) : base(value)
        {
        }

        public static implicit operator SpriteRenderer(SpriteRendererValueRef valueRef)
        {
            // Reads through SafeGetOrDefault rather than through GetValue.
            return valueRef.SafeGetOrDefault();
        }
    }
}
