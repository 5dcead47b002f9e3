/*
 * Base for an always-executing component that applies one shader property to a material obtained
 * through a MaterialProxy. While enabled it subscribes a cached callback on the proxy, and when
 * the proxy invokes it with a material, the subclass's UpdateProperty(Material) writes its value
 * there. The public UpdateProperty writes nothing itself; it only marks the proxy dirty. Editor
 * dropdown and validation read property names from the shader of the proxy's shared material,
 * filtered by the subclass's property type.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.Graphics
{
    using Rentetor.Extensions.Unity;
    using System.Collections.Generic;
    using UnityEngine.Rendering;

    [ExecuteAlways]
    public abstract class
        SetMaterialPropertyComponent<TValue> : MonoBehaviour
    {
        [SerializeField]
        private MaterialProxy _materialProxy;

        [SerializeField]
        [ValueDropdown("@GetPropertyIdName()")]
        [ValidateInput("IsValidProperty")]
        protected string _propertyName;

        private int _propertyNameId;
        /// <summary>
        /// Remembers which proxy holds the subscription, so Register unsubscribes from that one
        /// even after _materialProxy has been reassigned.
        /// </summary>
        private MaterialProxy _registeredProxy;

        #region Abstract methods

        protected abstract void UpdateProperty(Material material);
        protected abstract ShaderPropertyType GetPropertyType();
        #endregion

        /// <summary>
        /// Created once and reused, so Listen gets the same delegate instance when subscribing and
        /// when unsubscribing.
        /// </summary>
        private System.Action<Material> OnProxyUpdateCallback
        {
            get
            {
                return _onProxyUpdateCallback ?? ( _onProxyUpdateCallback =
                        new System.Action<Material>(OnProxyUpdate));
            }
        }

        private System.Action<Material>
            _onProxyUpdateCallback;

        protected Material GetSharedMaterial()
        {
            if (_materialProxy)
            {
                return _materialProxy.GetSharedMaterial();
            }

            return null;
        }

        protected Shader GetShader()
        {
            var mat = GetSharedMaterial();
            if (mat)
            {
                return mat.shader;
            }
            return null;
        }

        protected int PropertyNameId
        {
            get
            {
                // Zero means no cached ID, so the ID is derived from _propertyName again on every
                // read while the field stays zero.
                if (_propertyNameId == 0)
                {
                    return Shader.PropertyToID(_propertyName);
                }
                return _propertyNameId;
            }
        }

        protected bool IsValid()
        {
            var mat = GetSharedMaterial();
            return mat && mat.HasProperty(PropertyNameId);
        }

        protected void OnEnable()
        {
            Register(true);
            UpdateProperty();
        }

        protected void OnDisable()
        {
            Register(false);
        }

        [Button("Update property"), EnableIf("CanUpdate"), ButtonGroup()]
        public void UpdateProperty()
        {
            // Outside play mode this proceeds only if the proxy allows editor updates, and only if
            // the material actually has the property.
            if (isActiveAndEnabled && CanUpdate() && IsValid())
            {
                _materialProxy.SetMaterialDirty();
            }
        }

        private void Register( bool toggle)
        {
            // Drops the old subscription first, so repeated calls do not stack listeners on a
            // previous proxy; with toggle false it stops after this.
            if (_registeredProxy != null )
            {
                _registeredProxy.Listen(this, OnProxyUpdateCallback, false);
            }

            if (!toggle)
            {
                return;
            }

            if (_materialProxy)
            {
                _materialProxy.Listen(this, OnProxyUpdateCallback, true);
                _registeredProxy = _materialProxy;
            }
        }

        private void OnProxyChange()
        {
            // Re-subscribes to the current _materialProxy when active, or only unsubscribes when
            // not.
            Register(isActiveAndEnabled);
        }

        private void OnProxyUpdate(Material instanceMaterial)
        {
            UpdateProperty(instanceMaterial);
        }

        #region Odin
        private IEnumerable<ValueDropdownItem<string>> GetPropertyIdName()
        {
            var shader = GetShader();
            if (shader)
            {
                return shader.GetPropertyName(GetPropertyType());
            }
            return null;
        }

        private bool IsValidProperty(string propertyName)
        {
            var mat = GetSharedMaterial();
            return mat && mat.HasProperty(propertyName);
        }

        private void UpdatePropertyNameId()
        {
            // Clearing to zero makes PropertyNameId derive the ID from the name again.
            _propertyNameId = 0;
        }

        private bool CanUpdate() => (Application.isPlaying) || (_materialProxy != null && _materialProxy.CanUpdateInEditor());
        #endregion
    }
}
