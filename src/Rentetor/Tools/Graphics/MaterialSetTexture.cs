/*
 * Holds one texture and writes it into a material's texture property under the inherited property
 * id, leaving tiling and offset as they are; assigning Texture applies it immediately.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.Graphics {
    public class MaterialSetTexture : SetMaterialPropertyComponent<Texture> {
        [SerializeField] private Texture _texture;

        public Texture Texture {
            get => _texture;
            set {
                _texture = value;
                UpdateProperty();
            }
        }

        protected override ShaderPropertyType GetPropertyType() => ShaderPropertyType.Texture;

        protected override void UpdateProperty(Material material) {
            material.SetTexture(PropertyNameId, Texture);
        }
    }
}
