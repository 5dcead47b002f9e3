/*
 * Sets the sprite on the SpriteRenderer a reference holds, and does nothing when the reference is
 * null.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    public static class SpriteRendererReferenceExtensions
    {
        public static void SetSprite(this SpriteRendererReference spriteRendererReference, Sprite sprite)
        {
            var spriteRenderer = spriteRendererReference?.Object;
            // Unity's overloaded == also catches an absent or destroyed renderer.
            if(spriteRenderer == null) return;
            spriteRenderer.sprite = sprite;
        }
    }
}
