/*
 * MaterialProxy for a Renderer that targets one of its material slots. The shared material is read
 * from sharedMaterials, while the instance comes from materials or material, which Unity clones
 * per renderer on first access. SetMaterialDirty hands that instance to every registered callback,
 * but only when a callback exists and the game is playing, since editor updates are disabled here.
 * The inspector shows a slot dropdown only when the renderer has several materials.
 */
using System.Collections.Generic;
using Rentetor.Tools;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.Graphics {
    public class RendererMaterialProxy : MaterialProxy {
        [SerializeField] private Renderer _renderer;
        [SerializeField, ValueDropdown(nameof(GetMaterialsIndex)), ShowIf(nameof(HasMultipleMaterials))]
        private int _materialIndex = 0;

        protected bool HasMultipleMaterials {
            get {
                if(_renderer) {
                    var materialsCount = _renderer.sharedMaterials.Length;
                    // The index is used only when there are at least two slots and it is in range;
                    // otherwise the first material is used. Example: with 3 materials and index 5
                    // this is false, so slot 0 is taken.
                    return materialsCount > 1 && materialsCount > _materialIndex;
                }

                return false;
            }
        }

        public override bool CanUpdateInEditor() => false;

        public override Material GetInstancedMaterial()
            => _renderer ? (HasMultipleMaterials ? _renderer.materials[_materialIndex] : _renderer.material) : null;

        public override Material GetSharedMaterial()
            => _renderer ? (HasMultipleMaterials ? _renderer.sharedMaterials[_materialIndex] : _renderer.sharedMaterial) : null;

        public override Shader GetShader() {
            var material = GetSharedMaterial();
            return material ? material.shader : null;
        }

        public override bool IsValid() => GetSharedMaterial();

        public override void SetMaterialDirty() {
            // Checked first so the instance, whose access clones the material, isn't touched while
            // nobody listens.
            if(!NeedInstance(GetSharedMaterial()))
                return;

            if(!Application.IsPlaying(this) && !CanUpdateInEditor())
                return;

            CallUpdateCallbacks(GetInstancedMaterial());
        }

        private IEnumerable<ValueDropdownItem<int>> GetMaterialsIndex() {
            if(_renderer) {
                int index = 0;
                foreach(var material in _renderer.sharedMaterials) {
                    // Entries show the slot's material name and carry its index as the value.
                    yield return new ValueDropdownItem<int>(material.name, index++);
                }
            }
        }

        private bool IsValidProperty(string propertyName) {
            var material = GetSharedMaterial();
            return material && material.HasProperty(propertyName);
        }

        private Material Material => GetSharedMaterial();

        private void ForceRefresh() {

        }
    }
}
