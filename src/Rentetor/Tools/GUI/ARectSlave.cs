/*
 * Keeps a RectTransform in step with a master rect. The master comes from a serialized reference,
 * or from the parent RectTransform when none is set. Master changes, parent and size changes,
 * animation and transform-change messages only mark the object dirty. LateUpdate then calls
 * UpdateRect, which runs the subclass's UpdateSlave and broadcasts a transform-changed message so
 * dependent slaves can follow. TryGetMasterRect gives subclasses the master's world rect,
 * converted between canvases that use different cameras when _resolveCamera is set.
 */
using System;
using UnityEngine;
using Values;

namespace Rentetor.Tools.GUI
{
    public abstract class ARectSlave : RegisterUIBehaviour, ITransformChangedHandler, IInterfaceMessageHandler
    {
        [SerializeField]
        private RectMasterValueReference _master = null;
        
        [SerializeField]
        private bool _resolveCamera = false;

        /// <summary>
        /// These two fields are handed by reference to ListenValueRef in Register on every
        /// registration and unregistration.
        /// </summary>
        private RectMasterReference _registerMasterReference = null;
        private RectMaster _registerMaster = null;
        private Action _onReferenceChangedCallback = null;
        private Action _onMasterRectChangeCallback = null;
        /// <summary>
        /// _isDirty requests an update in LateUpdate. _lastUpdateFrameCount is the Time.frameCount
        /// of the last UpdateRect, -1 before the first, and lets SetDirty tell whether this frame's
        /// update has already happened.
        /// </summary>
        private bool _isDirty = false;
        private int _lastUpdateFrameCount = -1;

        /// <summary>
        /// Each delegate is created on first use and then reused, so every registration passes the
        /// same instance.
        /// </summary>
        private Action OnReferenceChangedCallback => _onReferenceChangedCallback ??= OnReferenceValueChanged;
        private Action OnMasterRectChangeCallback => _onMasterRectChangeCallback ??= () => OnMasterRectChange();

        /// <summary>
        /// With no master set this falls back to the parent, which gives null when the parent is
        /// not a RectTransform.
        /// </summary>
        protected RectTransform Master
        {
            get
            {
                var master = _master.SafeGetOrDefault();
                if (master.IsNull()) return transform.parent as RectTransform;
                else return master.Master;
            }
        }

        protected void LateUpdate()
        {
            if (this.SafeCanExecute() == false) return;

            // transform.hasChanged catches moves made without any message; UpdateRect clears it.
            if (_isDirty || transform.hasChanged)
            {
                UpdateRect();
            }
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            SetDirty();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            SetDirty();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            base.OnDidApplyAnimationProperties();
            SetDirty();
        }

        protected abstract void UpdateSlave();

        public void OnTransformChanged()
        {
            SetDirty();
        }

        public RectTransform RectTransform => transform as RectTransform;

        /// <summary>
        /// Fixes the reference to the given master and requests an update.
        /// </summary>
        public void SetMaster(RectMaster master)
        {
            _master.SetFixed(master);
            OnMasterRectChange();
        }

        public void SetDirty()
        {
            if (this.SafeCanExecute() == false) return;
            // Returning early while dirty also stops re-entry while UpdateRect is broadcasting its
            // message.
            if (_isDirty) return;

            // In play mode, a change that arrives after this frame's UpdateRect is applied at once
            // instead of waiting a frame; otherwise the next LateUpdate picks it up.
            _isDirty = true;
            if (_lastUpdateFrameCount == Time.frameCount && Application.isPlaying)
            {
                UpdateRect();
            }
        }

        public bool TryGetMasterRect(out Rect worldRect)
        {
            // Without camera resolution the master's world rect is returned as is, with false only
            // when there is neither a master nor a RectTransform parent.
            if (_resolveCamera == false)
            {
                var sourceRect = Master;
                if (sourceRect.IsNull())
                {
                    worldRect = default;
                    return false;
                }

                worldRect = sourceRect.GetWorldRect();
                return true;
            }

            var slave = _master.SafeGetOrDefault();
            if (slave.IsNull())
            {
                var parent = transform.parent as RectTransform;
                worldRect = parent?.GetWorldRect() ?? default;
                return parent.IsNotNull();
            }

            // With camera resolution the rect is carried from the master's root canvas into this
            // object's root canvas, through screen space when they differ.
            slave.TryGetRootCanvas(out var sourceCanvas);
            TryGetRootCanvas(out var targetCanvas);

            if (sourceCanvas == targetCanvas)
            {
                worldRect = slave.Master.GetWorldRect();
                return true;
            }

            worldRect = slave.Master.GetWorldRect();

            // An overlay canvas has no camera, so its world coordinates are used directly as
            // screen points, and overlay to overlay needs no conversion.
            bool sourceIsOverlay = sourceCanvas.IsNotNull() && sourceCanvas.renderMode == RenderMode.ScreenSpaceOverlay;
            bool targetIsOverlay = targetCanvas.IsNotNull() && targetCanvas.renderMode == RenderMode.ScreenSpaceOverlay;

            if (sourceIsOverlay && targetIsOverlay) return true;

            Camera sourceCamera = null;
            Camera targetCamera = null;

            // A non-overlay canvas uses its worldCamera, or CameraUtility.main when it has none;
            // two canvases on the same camera need no conversion.
            if (sourceIsOverlay == false)
            {
                sourceCamera = sourceCanvas.Safe()?.worldCamera.Safe();
                sourceCamera ??= CameraUtility.main;
            }
            if (targetIsOverlay == false)
            {
                targetCamera = targetCanvas.Safe()?.worldCamera.Safe();
                targetCamera ??= CameraUtility.main;
            }

            if (sourceCamera == targetCamera) return true;

            // The corners go from world to screen through the source camera, then from screen to
            // world through the target camera; a side with no camera skips its step.
            if (sourceCamera.IsNotNull())
            {
                var min = sourceCamera.WorldToScreenPoint(worldRect.min);
                var max = sourceCamera.WorldToScreenPoint(worldRect.max);

                worldRect.min = min;
                worldRect.max = max;
            }

            if (targetCamera.IsNotNull())
            {
                var min = targetCamera.ScreenToWorldPoint(worldRect.min);
                var max = targetCamera.ScreenToWorldPoint(worldRect.max);

                worldRect.min = min;
                worldRect.max = max;
            }

            return true;
        }

        protected virtual void AdditionalRegister(bool toggle) { }

        /// <summary>
        /// Hooks the master callbacks up or down, lets subclasses add their own listeners, then
        /// marks dirty so the rect is recomputed against a possibly new master.
        /// </summary>
        protected override void Register(bool toggle)
        {
            if (this.SafeCanExecute() == false) return;

            _master.ListenValueRef(this, 
                OnMasterRectChangeCallback, 
                OnReferenceChangedCallback, 
                ref _registerMaster, 
                ref _registerMasterReference, 
                toggle);

            AdditionalRegister(toggle);
            SetDirty();
        }

        private void UpdateRect()
        {
            if (this.SafeCanExecute() == false) return;

            // hasChanged is cleared after UpdateSlave, so moves made by UpdateSlave itself don't
            // schedule another update.
            UpdateSlave();
            transform.hasChanged = false;
            // _isDirty stays true during the broadcast, so a SetDirty call it triggers on this
            // object returns early instead of recursing. Afterwards the flag is cleared and the
            // frame is recorded for SetDirty.
            _isDirty = true;

            InterfaceMessage.Execute<ITransformChangedHandler>(gameObject, TransformInterfaceMessage.TransformChangeHandler);

            _isDirty = false;
            _lastUpdateFrameCount = Time.frameCount;
        }

        private void OnReferenceChanged()
        {
            Register(isActiveAndEnabled);
            OnMasterRectChange();
        }
        
        /// <summary>
        /// When the referenced value changes, listeners are rebuilt for the current enabled state
        /// and an update is requested.
        /// </summary>
        private void OnReferenceValueChanged()
        {
            Register(isActiveAndEnabled);
            OnMasterRectChange();
        }

        /// <summary>
        /// Master changes that arrive while inactive or disabled are ignored.
        /// </summary>
        private void OnMasterRectChange()
        {
            if (isActiveAndEnabled == false) return;

            SetDirty();
        }
    }
}
