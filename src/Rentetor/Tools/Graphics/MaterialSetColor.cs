/*
 * Holds one color and writes it into a material's color property with SetColor under the inherited
 * property id; assigning Color applies it immediately through UpdateProperty.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.Graphics {
    public class MaterialSetColor : SetMaterialPropertyComponent<Color> {
        /// <summary>
        /// Alpha and HDR are allowed, so channels may exceed 1.
        /// </summary>
        [ColorUsage(showAlpha: true, hdr: true)]
        [SerializeField] private Color _color = Color.white;

        public Color Color {
            get => _color;
            set {
                _color = value;
                UpdateProperty();
            }
        }

        protected override ShaderPropertyType GetPropertyType() => ShaderPropertyType.Color;
        protected override void UpdateProperty(Material material) => material.SetColor(PropertyNameId, Color);
    }
}
