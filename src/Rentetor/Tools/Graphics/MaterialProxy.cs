/*
 * Base for components that own a per-object material copy and let other components register
 * callbacks that write into that copy. Listen adds or removes a callback together with its
 * listener object. On removal, when play mode or editor updates allow it, the shared material's
 * properties are copied back over the instance so the departed listener's values don't linger.
 * Either way it ends with SetMaterialDirty, which each subclass implements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Graphics {
    public abstract class MaterialProxy : MonoBehaviour {
        private Action<Material> _onChangeCallback;
        private List<UnityEngine.Object> _listeners;
        private List<UnityEngine.Object> Listeners {
            get => _listeners ??= new List<UnityEngine.Object>();
        }

        public void Listen(UnityEngine.Object listener, Action<Material> callback, bool toggle) {
            if(toggle) {
                _onChangeCallback += callback;
                Listeners.Add(listener);
            } else {
                Listeners.Remove(listener);
                _onChangeCallback -= callback;
                if(Application.IsPlaying(this) || CanUpdateInEditor()) {
                    var instance = GetInstancedMaterial();
                    var shared = GetSharedMaterial();
                    if(instance != null && shared != null && instance != shared)
                        instance.CopyPropertiesFromMaterial(shared);
                }
            }

            SetMaterialDirty();
        }

        public void CallUpdateCallbacks(Material instanceMaterial)
            => _onChangeCallback?.Invoke(instanceMaterial);

        /// <summary>
        /// The material argument is ignored; an instance is wanted whenever at least one callback
        /// is registered.
        /// </summary>
        protected virtual bool NeedInstance(Material baseMaterial)
            => _onChangeCallback != null;



        public abstract bool CanUpdateInEditor();

        public abstract Material GetInstancedMaterial();
        public abstract Material GetSharedMaterial();

        public abstract Shader GetShader();

        public abstract bool IsValid();

        public abstract void SetMaterialDirty();
    }
}
