/*
 * Sits beside a UI Graphic and, as its IMaterialModifier, hands the Graphic a private copy of the
 * material it renders with, so listeners can change that copy without touching the shared asset.
 * GetModifiedMaterial builds the copy and caches it against the base material it came from.
 * SetMaterialDirty reruns the listener callbacks on the cached copy and asks the Graphic to
 * rebuild, and that rebuild calls back into GetModifiedMaterial. Disabling destroys the copy
 * before marking the Graphic dirty, so the next rebuild passes the base material through
 * unchanged.
 */
using Rentetor.Tools;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rentetor.Tools.Graphics {
    [ExecuteAlways]
    [RequireComponent(typeof(Graphic))]
    public class GraphicMaterialProxy : MaterialProxy, IMaterialModifier {

        [SerializeField] private Graphic _graphic;


        /// <summary>
        /// Base material the current copy was made from; GetModifiedMaterial compares against it to
        /// reuse the copy.
        /// </summary>
        private Material _baseInstanciedMaterial;
        private Material _instanciatedMaterial;



        private Material SharedMaterial => GetSharedMaterial();

        public override bool CanUpdateInEditor() => true;

        public override Material GetInstancedMaterial() {
            return (_instanciatedMaterial.IsNotNull() || _graphic.materialForRendering) ?
                _instanciatedMaterial : null;
        }

        /// <summary>
        /// Prefers a material set explicitly on the Graphic, then its default material; without a
        /// Graphic the result is null.
        /// </summary>
        public override Material GetSharedMaterial() {
            if(_graphic) {
                if(_graphic.material)
                    return _graphic.material;

                return _graphic.defaultMaterial;

            }

            return null;
        }

        public override Shader GetShader() {
            var material = GetSharedMaterial();
            return material ? material.shader : null;
        }

        public override bool IsValid() => GetSharedMaterial();



        private void OnDisable() {
            Clear();
            SetMaterialDirty();
        }

        private void OnEnable() {
            if(_graphic)
                SetMaterialDirty();
        }


        #region Methods
        public void Clear() {
            _baseInstanciedMaterial = null;

            if(_instanciatedMaterial) {
                _instanciatedMaterial.SafeDestroy();
                _instanciatedMaterial = null;
            }
        }

        public Material GetModifiedMaterial(Material baseMaterial) {
            if(!isActiveAndEnabled)
                return baseMaterial;

            // Same base as last time: the cached copy is returned without rerunning callbacks.
            if(baseMaterial == _baseInstanciedMaterial)
                return _instanciatedMaterial;

            _baseInstanciedMaterial = baseMaterial;

            // The old copy is destroyed only after the new one is built and filled.
            var previousInstance = _instanciatedMaterial;
            _instanciatedMaterial = null;

            if(baseMaterial) {
                _instanciatedMaterial = new Material(baseMaterial);
                _instanciatedMaterial.name += " (Proxy)";

                // Listeners write their values into the fresh copy before the Graphic renders it.
                CallUpdateCallbacks(_instanciatedMaterial);
            }

            previousInstance.SafeDestroy();

            return _instanciatedMaterial;
        }


        public override void SetMaterialDirty() {
            if(_instanciatedMaterial.IsNotNull())
                CallUpdateCallbacks(_instanciatedMaterial);

            _graphic.SetMaterialDirty();
        }



        private void ForceRefresh() {
            Clear();
        }
        #endregion
    }
}
