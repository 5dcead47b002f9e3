/*
 * Keeps at most one State active: the first entry of _states whose condition passes. List order is
 * therefore priority. It listens only to the states up to and including the current one, so that
 * an earlier state becoming valid, or the current one failing, triggers a fresh pick. A later
 * state cannot take over. Disabling the component clears the current state and removes all
 * listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    [AddComponentMenu(nameof(Rentetor)+ "/" + nameof(GUI) + "/" + nameof(ConditionalFSM))]
    public class ConditionalFSM:MonoBehaviour
    {
        #region Fields

        [SerializeField] private List<State> _states;

        private State _currentState;

        private Action<bool> _onConditionChangeCallback;

        #endregion
        
        private Action<bool> OnConditionChangeCallback => _onConditionChangeCallback ??= OnConditionChange;

        #region Unity Lifecycle

        private void Awake()
        {
            InitStates();
        }

        private void OnEnable()
        {
            UpdateValidState();
        }

        private void OnDisable()
        {
            // SetCurrentState(null) leaves listeners on every state because no cut-off remains.
            // The next line removes them.
            SetCurrentState(null);
            RegisterConditions(false);
        }

        #endregion

        #region State Management

        private void InitStates()
        {
            foreach (var state in _states)
                state.SafeInitState();
        }

        private void SetCurrentState(State state)
        {
            // Setting null always runs, so listeners are refreshed even when nothing was
            // current.
            if(state != null && _currentState == state) return;

            // The old current state marks the cut-off here, so listeners are removed before
            // _currentState changes and added after it, with the new cut-off.
            RegisterConditions(false);
            
            _currentState.SafeToggleState(false);
            _currentState = state;
            _currentState.SafeToggleState(true);
            
            RegisterConditions(true);
        }

        private bool TryGetValidState(out State validState)
        {
            // The first valid state wins even if a later one is also valid.
            foreach (var state in _states)
            {
                if (!state.CheckCondition()) continue;
                
                validState = state;
                return true;
            }

            validState = null;
            return false;
        }

        #endregion

        #region Condition Management

        private void RegisterConditions(bool toggle)
        {
            // For example, with states [A,B,C] and B current, A and B are watched. C becoming
            // valid is ignored until B fails. With no current state, all three are watched.
            for (var i = 0; i < _states.Count; i++)
            {
                var state = _states[i];
                state.RegisterConditionChange(OnConditionChangeCallback, toggle);

                if(state == _currentState)
                    break;
            }
        }

        /// <summary>
        /// The reported value is ignored, and all states are evaluated again in order.
        /// </summary>
        private void OnConditionChange(bool a)
        {
            UpdateValidState();
        }

        #endregion

        #region Misc

        private void CreateState(string name)
        {
            
        }

        private void ForceUpdateValidState()
        {
            // Runs InitStates again when no state is current, before choosing one.
            if(_currentState.IsNull())
                InitStates();
            
            UpdateValidState();
        }

        private void UpdateValidState()
        {
            if (!TryGetValidState(out var validState))
                SetCurrentState(null);
            else
                SetCurrentState(validState);
        }

        private void FetchAllStatesInChildren()
        {
            // Replaces _states with the State components found on this object and its children, in
            // hierarchy order, which becomes the priority order.
            GetComponentsInChildren(_states);
        }

        #endregion
    }
}
