/*
 * Turns one shader keyword on or off in the material copy that a MaterialProxy provides. While
 * enabled, it registers UpdateKeyword with the proxy so that the keyword is written again whenever
 * the proxy refreshes its copy, and it unregisters on disable. Keywords are written only in play
 * mode, while the component is active, and when the proxy has a shared material. The inspector
 * dropdown lists the keywords currently enabled on the shared material.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.Graphics {
    public class MaterialSetKeyword : MonoBehaviour {
        [SerializeField] private MaterialProxy _materialProxy;
        [SerializeField, ValueDropdown(nameof(GetKeywordIdName))]
        protected string _keyword = null;
        [SerializeField] private bool _value;

        public bool Value {
            get => _value;
            set {
                _value = value;
                UpdateKeyword();
            }
        }

        protected Material GetInstancedMaterial() => _materialProxy ? _materialProxy.GetInstancedMaterial() : null;
        protected Material GetSharedMaterial() => _materialProxy ? _materialProxy.GetSharedMaterial() : null;

        protected bool IsValid() => GetSharedMaterial();

        // Listening makes the proxy write the keyword into every copy it rebuilds.
        private void OnEnable() {
            if(_materialProxy) _materialProxy.Listen(this, UpdateKeyword, true);
            UpdateKeyword();
        }
        private void OnDisable() {
            if(_materialProxy) _materialProxy.Listen(this, UpdateKeyword, false);
            UpdateKeyword();
        }

        public void UpdateKeyword() {
            if(Application.isPlaying && isActiveAndEnabled && IsValid())
                UpdateKeyword(GetInstancedMaterial());
        }

        /// <summary>
        /// Expects a non-null material; the public overload checks validity before calling this.
        /// </summary>
        private void UpdateKeyword(Material material) {
            if(_value) {
                material.EnableKeyword(_keyword);
                return;
            }

            material.DisableKeyword(_keyword);
        }

        private IEnumerable<string> GetKeywordIdName() {
            var material = GetSharedMaterial();
            return material ? material.shaderKeywords : null;
        }
    }
}
