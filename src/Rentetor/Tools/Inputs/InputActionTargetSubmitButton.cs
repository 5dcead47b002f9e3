/*
 * Turns phases of the tracked action into UI submit events. A start sends submit-down, a perform
 * sends submit and a cancel sends submit-up, each with reset event data, on the button's
 * GameObject or on this GameObject when no button is set. On enable the action is registered only
 * when the button exists, is interactable and allows interaction. Later changes to the button's
 * allowed-interaction flag switch registration on or off.
 */
using System;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Navigation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs {
    internal class InputActionTargetSubmitButton : InputActionTargetTrigger {
        [SerializeField] private LButton               _button;
        [NonSerialized]  private LButton               _registeredButton;
        
        /// <summary>
        /// One event data object is reused across events through ResetOrCreate.
        /// </summary>
        [NonSerialized]  private BaseEventData         _eventData;
        
        private Action<bool> _onAllowInteractionChangeCallback;
        private Action<bool> OnAllowInteractionChangeCallback => _onAllowInteractionChangeCallback ?? (_onAllowInteractionChangeCallback = OnAllowInteractionChange);
        
        protected override void OnInputStarted(InputAction.CallbackContext ctx) {
            _eventData = NavigationExtensions.ResetOrCreate(_eventData);
            ExecuteEvents.Execute(Button.Safe()?.gameObject ?? gameObject, _eventData, ExecuteSubmitEvents.SubmitDownHandler);
        }

        protected override void OnInputPerformed(InputAction action) {
            _eventData = NavigationExtensions.ResetOrCreate(_eventData);
            ExecuteEvents.Execute(Button.Safe()?.gameObject ?? gameObject, _eventData, ExecuteEvents.submitHandler);
        }

        protected override void OnInputCancelled(InputAction.CallbackContext ctx) {
            _eventData = NavigationExtensions.ResetOrCreate(_eventData);
            ExecuteEvents.Execute(Button.Safe()?.gameObject ?? gameObject, _eventData, ExecuteSubmitEvents.SubmitUpHandler);
        }

        protected override void AdditionalRegister(bool toggle) {
            base.AdditionalRegister(toggle);
            Button.Listen(ref _registeredButton, OnAllowInteractionChangeCallback, toggle);
            RegisterAction(toggle && Button.IsNotNull() && Button.IsInteractable && Button.AllowInterraction);
        }

        public LButton Button {
            get => _button;
            // Moves the allowed-interaction listener to the new button, subscribing only when the
            // component is active.
            set {
                _button = value;
                value.Listen(ref _registeredButton, OnAllowInteractionChangeCallback, IsActive());
            }
        }

        /// <summary>
        /// Follows only the allowed flag; interactability is checked on enable but not here.
        /// </summary>
        private void OnAllowInteractionChange(bool allowInteraction) {
            RegisterAction(allowInteraction);
        }
    }
}
