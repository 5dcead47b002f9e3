/*
 * Holds one float and writes it into a material's float property with SetFloat under the inherited
 * property id; assigning Value applies it immediately through UpdateProperty.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.Graphics {
    public class MaterialSetFloat : SetMaterialPropertyComponent<float> {
        [SerializeField] private float _value;

        public float Value {
            get => _value;
            set {
                _value = value;
                UpdateProperty();
            }
        }

        protected override ShaderPropertyType GetPropertyType() => ShaderPropertyType.Float;
        protected override void UpdateProperty(Material material) => material.SetFloat(PropertyNameId, Value);
    }
}
