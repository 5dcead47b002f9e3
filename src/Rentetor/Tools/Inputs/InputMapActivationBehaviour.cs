/*
 * Applies input action map states in list order: _onEnable when the component is enabled, and
 * _onDisable when it is disabled. The lists are independent, so disabling undoes nothing unless
 * _onDisable is set up to.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.Inputs
{
    internal class InputMapActivationBehaviour : MonoBehaviour
    {
        #region Serialized Fields
        [SerializeField] private List<InputActionMapState> _onEnable;
        [SerializeField] private List<InputActionMapState> _onDisable;
        #endregion

        #region Unity Callback
        private void OnEnable()
        {
            foreach (var state in _onEnable)
            {
                state.Apply();
            }
        }

        private void OnDisable()
        {
            foreach (var state in _onDisable)
            {
                state.Apply();
            }
        }
        #endregion
    }
}
