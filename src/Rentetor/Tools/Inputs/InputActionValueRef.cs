/*
 * Serializable reference that resolves to an InputAction. In Shared mode it takes the action of
 * the referenced InputActionReference, or null when none is set. In Fixed mode it returns the
 * stored action, and in other modes null. It starts in Shared mode with no reference. The triggers
 * read SelfEnable when they unsubscribe.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using Values;
using ERefType = Values.ValueReference.ERefType;

namespace Rentetor.Tools.Inputs {
    [Serializable] 
    public class InputActionValueRef : SerializedValueReference<InputAction, InputActionReference> {

        [SerializeField] private bool _selfEnable;

        public override InputAction GetValue => GetAction();

        public bool SelfEnable {
            get => _selfEnable;
            set => _selfEnable = value;
        }

        public InputActionValueRef() {
            _refType = ERefType.Shared;
            _value = null;
        }

        private InputAction GetAction() {
            return _refType switch {
                ERefType.Fixed  => _fixedValue,
                ERefType.Shared => _value != null ? _value.action : null,
                _               => null
            };
        }
        
    }
}
