/*
 * Requests the next state when a reference's has-value status reaches the configured target. In
 * on-change mode it fires only on a change toward _hasValue; otherwise it can also activate
 * automatically while the status already matches.
 */
using System;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/"+nameof(HasReferenceStateActivator))]
    public class HasReferenceStateActivator : StateActivator
    {
        #region Fields

        [SerializeField] private Reference _reference;
        
        [SerializeField] private bool _hasValue = true;
        [SerializeField] private bool _onChangeOnly = true;
        [SerializeField] private bool _autoTrigger = true;
        
        private   Action OnChangeCallback => _onChangeCallback ??= OnChange;
        
        private Action _onChangeCallback;

        #endregion

        #region Unity Methods

        
        protected override bool TryAutomaticActivation()
        {
            // Automatic activation is possible only outside on-change mode, and only while the
            // status already matches.
            return _autoTrigger && !_onChangeOnly && _reference.HasValue == _hasValue;
        }

        protected override void AdditionalRegister(bool toggle)
        {
            _reference.Listen(this, OnChangeCallback, toggle);
        }

        protected override bool AdditionalCheckForCanBeActivated()
        {
            if (!base.AdditionalCheckForCanBeActivated())
                return false;

            // In on-change mode the state can be activated only while the status differs from the
            // target, so a change is still possible.
            return !_onChangeOnly || _reference.HasValue != _hasValue;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Example with _hasValue true: the reference gains a value, the status now matches the
        /// target, and the next state is requested.
        /// </summary>
        private void OnChange()
        {
            if (!CanActivate)
                return;
            if (_reference.HasValue != _hasValue)
                return;
            RequestNextState();
        }

        #endregion
    }
}
