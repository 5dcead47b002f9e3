/*
 * Holds one Vector4 and writes all four components into a material's vector property with
 * SetVector; assigning Vector applies it immediately through UpdateProperty.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.Graphics {
    public class MaterialSetVector : SetMaterialPropertyComponent<Vector4> {
        [SerializeField] private Vector4 _vector;

        public Vector4 Vector {
            get => _vector;
            set {
                _vector = value;
                UpdateProperty();
            }
        }

        protected override ShaderPropertyType GetPropertyType() => ShaderPropertyType.Vector;
        protected override void UpdateProperty(Material material) => material.SetVector(PropertyNameId, Vector);
    }
}
