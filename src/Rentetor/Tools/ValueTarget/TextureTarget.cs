using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    // update a target when a texture change
    // this is used as a base for RawImage (classic usage) & RenderTex (baking in a texture2D)
    public abstract class TextureTarget : ValueTarget<Texture, Values.TextureValue, Values.TextureValueRef>
    {
        /// <summary>
        /// Base for components that receive a Texture value.
        /// </summary>
        protected TextureTarget() : base() { }
    }
}
