/*
 * Binds a sprite to a texture property: the material gets the sprite's whole texture, and tiling
 * and offset are set so that the shader samples only the sprite's rectangle within it. Assigning
 * Sprite reapplies all three values at once.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.Graphics {
    public class MaterialSetSprite : SetMaterialPropertyComponent<Texture> {
        [SerializeField] private Sprite _sprite;

        public Sprite Sprite {
            get => _sprite;
            set {
                _sprite = value;
                UpdateProperty();
            }
        }

        protected override ShaderPropertyType GetPropertyType() => ShaderPropertyType.Texture;

        /// <summary>
        /// Maps the sprite's rect inside its texture to tiling and offset. Example: a 64x32 rect at
        /// (128,0) in a 256x256 texture gives scale (0.25,0.125) and offset (0.5,0).
        /// </summary>
        protected override void UpdateProperty(Material material) {
            var propertyNameId = PropertyNameId;

            var actualSprite = Sprite.Safe();

            var texture = actualSprite?.texture;

            // With no sprite or no texture, the property is cleared and tiling and offset are
            // reset to scale 1 and offset 0, so no crop from an earlier sprite remains.
            if(texture.IsNull()) {
                material.SetTexture(propertyNameId, null);
                material.SetTextureScale(propertyNameId, Vector2.one);
                material.SetTextureOffset(propertyNameId, Vector2.zero);
                return;
            }

            // textureRect is in pixels of the texture the sprite lives in, which for an atlas is
            // the whole atlas.
            var rect = actualSprite.textureRect;

            // Multiplying by the inverse texture size turns pixel coordinates into 0 to 1 UV
            // units.
            var textureSizeInv = new Vector2(1f / texture.width, 1f / texture.height);

            var scale = Vector2.Scale(rect.size, textureSizeInv);
            var offset = Vector2.Scale(rect.position, textureSizeInv);

            material.SetTexture(propertyNameId, texture);
            material.SetTextureScale(propertyNameId, scale);
            material.SetTextureOffset(propertyNameId, offset);
        }
    }
}
