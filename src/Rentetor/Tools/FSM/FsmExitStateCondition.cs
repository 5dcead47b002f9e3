/*
 * True when the target FSM is inactive and its last exit state is in the list. ResetCondition
 * marks a true result as already used, and IsValid reports false until the condition turns false
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// Condition that check if the FSM latest exit state is a valid one
    /// </summary>
    [CreateAssetMenu(
        fileName = nameof(FsmExitStateCondition),
        menuName = "Rentetor/FSM/" + nameof(FsmExitStateCondition))]
    public class FsmExitStateCondition : FsmCondition
    {
        #region Fields

        [SerializeField] private FiniteStateMachine _fsm;

        [SerializeField] private List<State> _validExitStates;

        #endregion

        #region Properties

        private Action OnFSMUpdateCallback => _onFSMUpdateCallback ??= OnFSMUpdate;

        private Action _onFSMUpdateCallback;

        private bool _ignoreCondition;

        /// <summary>
        /// While ignoring, the flag subscribes OnFSMUpdate to the FSM, and it unsubscribes when the
        /// flag is dropped.
        /// </summary>
        private bool IgnoreCondition
        {
            get => _ignoreCondition;
            set
            {
                if (_ignoreCondition == value)
                    return;
                _ignoreCondition = value;
                _fsm.RegisterFsmUpdate(OnFSMUpdateCallback, value);
            }
        }

        #endregion

        public override bool IsValid()
        {
            var condition = CheckCondition();
            // Example: the FSM exits through a listed exit and ResetCondition sets the flag, so
            // IsValid returns false. A new request clears LatestExitState, the next check is
            // false, and the flag drops. A later exit makes IsValid true again.
            IgnoreCondition &= condition;
            return !IgnoreCondition && condition;
        }
        
        internal void ResetCondition()
        {
            IgnoreCondition = CheckCondition();
        }

        private bool CheckCondition()
        {
            return !_fsm.IsActive && _validExitStates.Contains(_fsm.LatestExitState);
        }

        /// <summary>
        /// Called only while the flag is set, so it can only keep the flag or drop it.
        /// </summary>
        private void OnFSMUpdate()
        {
            IgnoreCondition = CheckCondition();
        }

        private List<State> GetStates()
        {
            return _fsm?.States.FindAll(s => s.Is(EStateType.Exit));
        }
    }
}
