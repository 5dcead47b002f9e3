/*
 * Wraps a RectTransform and broadcasts a parameterless callback whenever its rect may have
 * changed: on a parent or dimension change, after animation updates, on an external
 * OnTransformChanged call, and in LateUpdate when transform.hasChanged is set. hasChanged is reset
 * after each broadcast, so the LateUpdate poll reports a given change once. On register, the
 * component also registers itself with its RectMasterReference and runs registration again when
 * that reference reports a change.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.EventSystems;
using Values;

namespace Rentetor.Tools.GUI
{
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    public class RectMaster : RegisterUIBehaviour, IUpdateableObject, IUpdateableObject<Action>, ITransformChangedHandler, IInterfaceMessageHandler
    {
        [SerializeField] private RectMasterReference                _reference;
        /// <summary>
        /// Kept next to the delegate; each Remove call drops one matching entry.
        /// </summary>
        private List<UnityEngine.Object>     _listeners;
        private Action              _onRectChange;
        private RectMasterReference                 _registeredReference;
        private Action                              _onReferenceChangeCallback;
        #region Properties

        public RectTransform Master => this.transform as RectTransform;
        private List<UnityEngine.Object> Listeners => _listeners ??= new List<UnityEngine.Object>();

        private Action OnReferenceChangeCallback => _onReferenceChangeCallback ??= () => OnReferenceChange();
        #endregion

        #region API
        /// <summary>
        /// Calls are not deduplicated: registering the same callback twice makes it run twice per
        /// change, and each unregister removes one instance.
        /// </summary>
        public void RegisterUpdateCallback(UnityEngine.Object listener, Action callback, bool toggle)
        {
            if (toggle)
            {
                _onRectChange += callback;
                Listeners.Add(listener);
            }
            else
            {
                _onRectChange -= callback;
                Listeners.Remove(listener);
            }
        }
        #endregion

        #region Monobehavior methods
        /// <summary>
        /// Ends with one broadcast, subject to SafeCanExecute, so listeners can pick up the current
        /// rect.
        /// </summary>
        protected override void Register(bool toggle)
        {
            _reference.RegisterValue(this, this, OnReferenceChangeCallback, ref _registeredReference, toggle);
            OnRectTransformChange();
        }

        private void LateUpdate()
        {
            if (!this.SafeCanExecute())
            {
                return;
            }
            if (!transform.hasChanged)
            {
                return;
            }
            OnRectTransformChange();
        }
        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            OnRectTransformChange();
        }
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            OnRectTransformChange();
        }
        protected override void OnDidApplyAnimationProperties()
        {
            base.OnDidApplyAnimationProperties();
            OnRectTransformChange();
        }
        public void OnTransformChanged()
        {
            if (!this.SafeCanExecute())
            {
                return;
            }
            OnRectTransformChange();
        }
        #endregion

        /// <summary>
        /// Registers again with the current enabled state whenever the reference value changes.
        /// </summary>
        private void OnReferenceChange()
        {
            Register(isActiveAndEnabled);
        }
        private void OnRectTransformChange()
        {
            if (!this.SafeCanExecute())
            {
                return;
            }
            // Reset before invoking, so a listener that moves this transform sets hasChanged again
            // and the next LateUpdate sees it.
            transform.hasChanged = false;
            _onRectChange?.Invoke();
        }
    }

    /// <summary>
    /// Asset type that holds a RectMaster value, created from the Rentetor/References menu.
    /// </summary>
    [CreateAssetMenu(menuName = "Rentetor/References/RectMasterReference")]
    public class RectMasterReference : Value<RectMaster>
    {
    }

    [Serializable]
    public class RectMasterValueReference : ValueReference<RectMaster, RectMasterReference>
    {
        public RectMasterValueReference(RectMaster master) : base(master)
        {
        }

        /// <summary>
        /// Returns the resolved master's RectTransform, or null when no master resolves.
        /// </summary>
        public static implicit operator RectTransform(RectMasterValueReference valueRef)
        {
            var master = valueRef.SafeGetOrDefault();
            if (master.IsNull())
            {
                return null;
            }
            return master.Master;
        }
    }
}
