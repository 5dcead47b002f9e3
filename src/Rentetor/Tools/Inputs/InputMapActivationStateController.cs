/*
 * Applies input action map states as a state is entered and left: Activate applies _activateMap in
 * list order and Deactivate applies _deactivateMap. CleanUp does nothing, so nothing beyond
 * _deactivateMap is restored.
 */
using System.Collections.Generic;
using Rentetor.Tools.FSM;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.Inputs
{
    internal class InputMapActivationStateController : StateController
    {
        #region Serialized Fields
        [SerializeField] private List<InputActionMapState> _activateMap;
        [SerializeField] private List<InputActionMapState> _deactivateMap;
        #endregion

        #region StateController Methods
        protected override void Activate()
        {
            foreach (var state in _activateMap)
            {
                state.Apply();
            }
        }

        protected override void CleanUp()
        {
        }

        protected override void Deactivate()
        {
            foreach (var state in _deactivateMap)
            {
                state.Apply();
            }
        }
        #endregion
    }
}
