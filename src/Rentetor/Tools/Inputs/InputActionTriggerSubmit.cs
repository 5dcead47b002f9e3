/*
 * Turns input action phases into UI submit events on a target GameObject, or on its own GameObject
 * when no target is set. Started sends submit-down, a triggered perform sends submit and canceled
 * sends submit-up, each only while UIInteractable allows interaction. It remembers the one action
 * it subscribed to, so switching actions unsubscribes the old one first. It shows the action's
 * binding text and, on serialization, moves the old _action field into _valueRef.
 */
using Rentetor.Attributes;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Navigation;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Values;

namespace Rentetor.Tools.Inputs
{
    [RequireComponent(typeof(UIInteractable))]
    [LObsolete("Use InputActionTargetSubmitButton and InputActionHelperIconView to properly")]
    public class InputActionTriggerSubmit : InputActionTarget, ISerializationCallbackReceiver
    {
        [SerializeField]
        private GameObject _target;
        [SerializeField]
        private InputActionTarget _valueTarget;
        [SerializeField]
        private TMPro.TMP_Text _keyCodeText;
        [SerializeField, HideInInspector]
        private UIInteractable _interactable;

        /// <summary>
        /// One event-data object is shared by all three submit phases.
        /// </summary>
        private PointerEventData m_ButtonEvent;
        /// <summary>
        /// Unsubscribing goes through this field rather than the current value, so the action that
        /// was actually subscribed is the one released.
        /// </summary>
        private InputAction m_RegisteredAction;
        [SerializeField, Obsolete("use Value Ref field instead")]
        private InputActionValueRef _action;

        private System.Action<InputAction> _onPerformCallback;
        private System.Action<InputAction> OnPerformCallback => _onPerformCallback ?? (_onPerformCallback = OnPerform);

        private UIInteractable Interactable => _interactable ?? (_interactable = GetComponent<UIInteractable>() ?? this.gameObject.AddComponent<UIInteractable>());
        private bool IsInterractable => Interactable.AllowInteraction;
        
        protected override void UpdateTarget(InputAction action)
        {
            // Re-subscribes according to IsActive before refreshing the text.
            RegisterAction(IsActive());
            // Binding text leaves out interaction names.
            _keyCodeText.SafeSetText(action.SafeGetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions));
        }

        protected override void UpdateTarget(InputAction action, InputActionChange change)
        {
            if (change != InputActionChange.BoundControlsChanged) return;
            UpdateTarget(action);
        }

        protected override void AdditionalRegister(bool toggle)
        {
            base.AdditionalRegister(toggle);
            RegisterAction(toggle);
        }

        private void RegisterAction(bool toggle)
        {
            var action = GetValue();
            if (action == null) return;

            // The previous action is always released first, so repeated calls with toggle true
            // never subscribe twice.
            if (m_RegisteredAction != null)
            {
                m_RegisteredAction.SafeRegisterPerform(OnPerformCallback, false);

                m_RegisteredAction.started -= InputAction_started;
                m_RegisteredAction.canceled -= InputAction_canceled;

                m_RegisteredAction = null;
            }

            if (toggle)
            {
                m_RegisteredAction = action;

                action.SafeRegisterPerform(OnPerformCallback, true);
                action.canceled += InputAction_canceled;
                action.started += InputAction_started;
            }
        }

        private void InputAction_started(InputAction.CallbackContext ctx)
        {
            if (!IsInterractable) return;

            m_ButtonEvent = m_ButtonEvent.ResetOrCreate();
            // Unity's overloaded != means a destroyed target also falls back to this GameObject.
            ExecuteEvents.Execute((_target != null ? _target : this.gameObject), m_ButtonEvent, ExecuteSubmitEvents.SubmitDownHandler);
        }

        private void OnPerform(InputAction action)
        {
            if (!IsInterractable) return;
            // Performed callbacks that SafeIsTriggerred rejects send no submit.
            if (!action.SafeIsTriggerred()) return;

            m_ButtonEvent = m_ButtonEvent.ResetOrCreate();
            ExecuteEvents.Execute((_target != null ? _target : this.gameObject), m_ButtonEvent, ExecuteEvents.submitHandler);
        }

        private void InputAction_canceled(InputAction.CallbackContext ctx)
        {
            if (!IsInterractable) return;

            m_ButtonEvent = m_ButtonEvent.ResetOrCreate();
            ExecuteEvents.Execute((_target != null ? _target : this.gameObject), m_ButtonEvent, ExecuteSubmitEvents.SubmitUpHandler);
        }

        public void OnBeforeSerialize()
        {
            // Migration runs only while the old field still holds an action.
            if (_action.SafeGetOrDefault() == null) return;

            // An existing _valueRef wins; the old action is copied only into an empty one, and the
            // old field is cleared either way.
            if (_valueRef.SafeGetOrDefault() == null)
                _valueRef = _action;

            _action = null;
        }

        public void OnAfterDeserialize()
        {

        }
    }
}
