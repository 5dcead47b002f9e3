using System;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    /// <summary>
    /// Sets the bool target to whether the current scheme equals the valid scheme, and re-evaluates
    /// whenever either one changes.
    /// </summary>
    internal class InputControlSchemeActivation : MonoBehaviour
    {
        /// <summary>
        /// First Reference contain the name and a copy of the current device. <br />
        /// Second Reference contain the name of an InputControlScheme the object should activate on.
        /// </summary>
        #region Serialized Fields
        [SerializeField] private InputControlSchemeReference _currentScheme;
        [SerializeField] private InputControlSchemeValue _validScheme;
        [SerializeField] private BoolTarget _isValid;
        #endregion

        private Action OnSchemeChangeCallback
        {
            get { return _onSchemeChangeCallback ??= () => { OnSchemeChange(); }; }
        }

        #region Unity Callback
        private void OnEnable()
        {
            Register(true);
            OnSchemeChange();
        }
        
        private void OnDisable()
        {
            Register(false);
        }
        #endregion
        #region Subscriptions
        private void Register(bool toggle)
        {
            // Both references are listened to, so a change on either side triggers the comparison
            // again.
            _currentScheme.Listen(this, OnSchemeChangeCallback, toggle);
            _validScheme.Listen(this, OnSchemeChangeCallback, toggle);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Compare the current scheme with the inputControlScheme define in the second reference (See Register property information)<br />
        /// Enable/Disable on valid/invalid
        /// </summary>
        private void OnSchemeChange()
        {
            var currentScheme = _currentScheme.SafeGetScheme();
            var validScheme = _validScheme.SafeGetScheme();
            // An unset scheme on either side counts as not valid, even when both are unset.
            _isValid.SafeSetValue(currentScheme.HasValue && validScheme.HasValue && currentScheme.Value == validScheme.Value);
        }
        #endregion


        private Action _onSchemeChangeCallback;
    }
}
