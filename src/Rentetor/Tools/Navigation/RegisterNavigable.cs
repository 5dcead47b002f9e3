/*
 * Keeps a navigable registered in a NavigableReference only while this component is active and
 * enabled and its UIInteractable allows interaction; _notInteractable drops the interaction
 * condition. Registration is checked again when the base class toggles Register, when interaction
 * changes, when Reference or Navigable is assigned, and when the listened reference reports a
 * change. It also runs in edit mode.
 */
using System;
using System.Diagnostics;

using UnityEngine;
using UnityEngine.EventSystems;

using Rentetor.Tools.GUI;
using Rentetor.Tools.References;
using Values;

using Debug = UnityEngine.Debug;

namespace Rentetor.Tools.Navigation {
    [ExecuteAlways]
    public class RegisterNavigable : ARegisterBehaviour {
        [SerializeField, HideInInspector]
        private ANavigable _navigable;

        [SerializeField, HideInInspector]
        private NavigableReference _reference;

        [SerializeField]
        private bool _notInteractable;

        private UIInteractable _interactable;

        private NavigableReference _register;
        private Action _onReferenceChangeCallback;
        /// <summary>
        /// Reading this adds a UIInteractable to the game object if none exists, so even evaluating
        /// CanRegister can add a component.
        /// </summary>
        protected UIInteractable Interactable
            => _interactable ??= TryGetComponent<UIInteractable>(out var interactable) ? interactable : gameObject.AddComponent<UIInteractable>();
        /// <summary>
        /// Cached so every Listen call receives the same delegate instance.
        /// </summary>
        private Action OnReferenceChangeCallback
            => _onReferenceChangeCallback ??= OnReferenceChange;

        private bool CanRegister => isActiveAndEnabled && (_notInteractable || Interactable.AllowInteraction);

        #region Register
        public ANavigable Navigable {
            get => _navigable;
            set {
                if(_navigable == value) {
                    return;
                }
                _navigable = value;

                Reference.RegisterObject(value, CanRegister);
            }
        }

        public NavigableReference Reference {
            get => _reference;
            set {
                if(_reference == value) {
                    return;
                }
                _reference = value;
                SafeCheckRegister();
            }
        }
        #endregion

        #region Listen
        protected override void Register(bool toggle) {
            if(toggle) {
                Interactable.OnInteractionChanged += OnInteractionChange;
            } else {
                Interactable.OnInteractionChanged -= OnInteractionChange;
            }

            SafeRegisterNavigable(toggle && CanRegister);
        }

        private void SafeCheckRegister() {
            SafeRegisterNavigable(CanRegister);
        }

        /// <summary>
        /// Listen can change which reference _register points at. When it does, the navigable is
        /// first unregistered from the old reference, then registered or unregistered in
        /// _reference, so changing Reference moves the entry rather than duplicating it.
        /// </summary>
        private void SafeRegisterNavigable(bool toggle) {
            var previousReference = _register;
            _reference.Listen(ref _register, this, OnReferenceChangeCallback, toggle);
            var current = Navigable;
            if(previousReference.IsNotNull() && previousReference != _register) {
                previousReference.RegisterObject(current, false);
            }
            _reference.RegisterObject(current, toggle);
        }

        private void OnInteractionChange(bool allowInteraction) {
            // With _notInteractable set, interaction has no part in CanRegister, so the change is
            // ignored.
            if(_notInteractable) {
                return;
            }

            SafeCheckRegister();
        }

        private void OnReferenceChange() {
            var callback = _reference.SafeGetObject();
            // Returns when the reference holds any object, or when both it and Navigable are
            // empty. Registration is checked again only when the reference has been emptied while
            // a navigable is set.
            if(callback.IsNotNull() || callback == Navigable) {
                return;
            }
            SafeCheckRegister();
        }
        #endregion
    }
}
