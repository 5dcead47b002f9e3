/*
 * Writes a float into a shader Range property, and reads that property's declared minimum and
 * maximum from the shader.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.Graphics {
    public class MaterialSetRange : SetMaterialPropertyComponent<float> {
        [SerializeField] private float _value;

        public float Value {
            get => _value;
            set {
                _value = value;
                UpdateProperty();
            }
        }

        protected override ShaderPropertyType GetPropertyType() => ShaderPropertyType.Range;

        protected override void UpdateProperty(Material material) {
            // Writes are skipped while the component is inactive.
            if(!isActiveAndEnabled)
                return;

            material.SetFloat(PropertyNameId, _value);
        }

        public float GetMin() {
            var shader = GetShader();
            if(shader) {
                // FindPropertyIndex gives -1 when the shader lacks the property, which sends both
                // getters to their defaults.
                var propertyNameId = shader.FindPropertyIndex(_propertyName);
                if(propertyNameId >= 0)
                    return shader.GetPropertyRangeLimits(propertyNameId).x;
            }

            // With no shader or no matching property, the range falls back to 0 to 1, with GetMax
            // returning 1.
            return 0;
        }
        public float GetMax() {
            var shader = GetShader();
            if(shader) {
                var propertyNameId = shader.FindPropertyIndex(_propertyName);
                if(propertyNameId >= 0)
                    return shader.GetPropertyRangeLimits(propertyNameId).y;
            }

            return 1;
        }
    }
}
