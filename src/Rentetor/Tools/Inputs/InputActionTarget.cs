/*
 * Base for components that follow one InputAction, taken from a serialized InputActionValueRef,
 * and push it into a target defined by the subclass through UpdateTarget. It runs in edit mode as
 * well, and every entry point is gated by SafeCanExecute. Awake, and each setter, subscribes once
 * to InputSystem.onActionChange and to the validity listener. OnEnable pushes the current action
 * and then calls AdditionalRegister(true); OnDisable calls AdditionalRegister(false); only
 * OnDestroy removes the global listeners. Action-change notifications are filtered to those about
 * the tracked action before reaching the two-argument UpdateTarget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using Values;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs {
    [ExecuteAlways]
    public abstract class InputActionTarget : ValueTarget<InputAction>, IDrivenPropertyRelease {
        [SerializeField] protected InputActionValueRef _valueRef;

        /// <summary>
        /// Not serialized, so each loaded instance starts unsubscribed; it guards RegisterChange
        /// against subscribing twice.
        /// </summary>
        [NonSerialized] private bool _isRegistered;

        private Action _onValueChangedCallback;
        private Action _onValidChangedCallback;

        /// <summary>
        /// Built lazily once and reused, so the same delegate instance is handed out for every add
        /// and remove.
        /// </summary>
        protected Action OnValueChangedCallback =>
            _onValueChangedCallback ?? (_onValueChangedCallback = OnValueChanged);

        private Action OnValidChangedCallback =>
            _onValidChangedCallback ?? (_onValidChangedCallback = OnValidChanged);

        private Action<InputAction> _onTValueChangedCallback;

        /// <summary>
        /// Adapter that ignores the action argument and re-reads the current value through
        /// OnValueChanged.
        /// </summary>
        protected Action<InputAction> OnTValueChangedCallback =>
            _onTValueChangedCallback ?? (_onTValueChangedCallback = _ => OnValueChanged());

        protected override void Awake() {
            if (!this.SafeCanExecute())
                return;

            base.Awake();
            InitIfNeeded();
        }

        protected abstract void UpdateTarget(InputAction action);
        protected abstract void UpdateTarget(InputAction action, InputActionChange change);
        
        protected override void OnEnable() {
            if (!this.SafeCanExecute())
                return;

            base.OnEnable();

            // Pushes the current action before subclasses add their own subscriptions in
            // AdditionalRegister.
            UpdateTarget(_valueRef.SafeGetOrDefault());
            AdditionalRegister(true);
            OnAfterOnEnable();
        }

        protected virtual void AdditionalRegister(bool toggle) { }
        protected virtual void OnAfterOnEnable() { }

        /// <summary>
        /// Re-reads the action from _valueRef instead of taking one as an argument, so any event
        /// source leads to the same current value.
        /// </summary>
        protected void OnValueChanged() {
            if (!this.SafeCanExecute() || !IsActive())
                return;

            UpdateTarget(_valueRef.SafeGetOrDefault());
        }

        protected virtual void OnBeforeOnDisable() { }
        /// <summary>
        /// Leaves onActionChange and the validity listener attached, so a disabled component still
        /// receives those notifications until it is destroyed.
        /// </summary>
        protected override void OnDisable() {
            if (!this.SafeCanExecute())
                return;

            base.OnDisable();
            AdditionalRegister(false);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            // Runs the subclass hook and then detaches the global listeners that Awake or the
            // setters attached.
            OnBeforeOnDisable();
            RegisterChange(false);
        }

        /// <summary>
        /// Default that makes the IsActive guards in this class pass; they filter only when a
        /// subclass overrides it.
        /// </summary>
        public override bool IsActive() {
            return true;
        }

        /// <summary>
        /// Copies the source reference through SafeSetValueRef and takes its SelfEnable flag, which
        /// is false when the source is null. It then subscribes and pushes only when execution is
        /// allowed and the component is active.
        /// </summary>
        public void SetValue(InputActionValueRef valueRef) {
            if (_valueRef == null)
                _valueRef = new InputActionValueRef();

            _valueRef = _valueRef.SafeSetValueRef(valueRef);
            _valueRef.SelfEnable = valueRef?.SelfEnable ?? false;
            
            if (!this.SafeCanExecute())
                return;

            if (!IsActive())
                return;

            InitIfNeeded();
            UpdateTarget(_valueRef.SafeGetOrDefault());
        }

        /// <summary>
        /// Switches to sharing the given InputActionReference; ResetElement passes null to clear
        /// it.
        /// </summary>
        public void SetReference(InputActionReference reference) {
            if (_valueRef == null)
                _valueRef = new InputActionValueRef();
            
            _valueRef.SetShared(reference);

            if (!this.SafeCanExecute())
                return;

            if (!IsActive())
                return;

            InitIfNeeded();
            UpdateTarget(_valueRef.SafeGetOrDefault());
        }

        /// <summary>
        /// Stores the action as a fixed value and pushes that action directly instead of re-reading
        /// _valueRef.
        /// </summary>
        public override void SetValue(InputAction value) {
            if (_valueRef == null)
                _valueRef = new InputActionValueRef();

            _valueRef.SetFixed(value);

            if (!this.SafeCanExecute())
                return;

            if (!IsActive())
                return;

            InitIfNeeded();
            UpdateTarget(value);
        }

        public override InputAction GetValue() {
            return _valueRef.SafeGetOrDefault();
        }

        public override string ToString() {
            return $"{name} | Value = {GetValue()}";
        }

        /// <summary>
        /// Default refresh on validity changes, skipped for a null action.
        /// </summary>
        protected virtual void UpdateTargetOnValidChange(InputAction action) {
            if (action == null)
                return;

            UpdateTarget(action);
        }

        private void InitIfNeeded() {
            if (!this.SafeCanExecute())
                return;

            RegisterChange(true);
        }

        protected void OnValueRefChanged() {
            if (!IsActive())
                return;

            OnValueChanged();
        }

        protected void RegisterChange(bool toggle) {
            // Asking for the current state is a no-op, so repeated calls from Awake and the
            // setters subscribe only once.
            if (toggle == _isRegistered)
                return;

            _isRegistered = toggle;

            if (toggle) {
                InputSystem.onActionChange += InputSystem_OnActionChange;
            } else {
                InputSystem.onActionChange -= InputSystem_OnActionChange;
            }
            InputSystemUtilities.ListenValid(OnValidChangedCallback, toggle);
        }

        protected void InputSystem_OnActionChange(object actionOrMap, InputActionChange change) {
            // Case order matters: an InputActionMap is also an IInputActionCollection and an
            // IEnumerable<InputAction>, so maps must be matched first; assets fall to the
            // collection case.
            switch (actionOrMap) {
                case InputAction inputAction: {
                    // Value to track cos' check on this may invoke a property change
                    InputAction value = GetValue();
                    // Action target the tracked element shift to another action
                    if (inputAction != value)
                        return;

                    UpdateTarget(value, change);
                    break;
                }
                case InputActionMap map: {
                    // Value to track cos' check on this may invoke a property change
                    InputAction value = GetValue();
                    // A null tracked action gives a null map, which never equals the notifying
                    // map, so such notifications are dropped.
                    if (map != value?.actionMap)
                        return;

                    // Action target the tracked element shift to another action map
                    UpdateTarget(value, change);
                    break;
                }
                case IInputActionCollection collection: {
                    // Value to track cos' check on this may invoke a property change
                    InputAction value = GetValue();
                    if (!collection.Contains(value))
                        return;
                    
                    UpdateTarget(value, change);
                    break;
                }
                case IEnumerable<InputAction> actions: {
                    // Value to track cos' check on this may invoke a property change
                    InputAction value = GetValue();
                    if(actions.Contains(value))
                        UpdateTarget(value, change);
                    break;
                }
            }
        }


        /// <summary>
        /// Handles notifications from the validity listener through the overridable
        /// UpdateTargetOnValidChange.
        /// </summary>
        private void OnValidChanged() {
            if (!this.SafeCanExecute() || !IsActive())
                return;

            UpdateTargetOnValidChange(_valueRef.SafeGetOrDefault());
        }

        public void ResetElement() {
            SetReference(null);
        }

        public void Prepare() { }

        /// <summary>
        /// Re-pushes the current action once a driven property is released.
        /// </summary>
        public void ReleaseDrivenProperty(SDrivenProperty property) {
            OnValueChanged();
        }
    }
}
