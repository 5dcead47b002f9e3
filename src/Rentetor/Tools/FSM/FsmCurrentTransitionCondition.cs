/*
 * True while the target FSM is running one of the listed transitions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// Condition that check if the FSM current transition is one of the valid transitions
    /// </summary>
    [CreateAssetMenu(
        fileName = nameof(FsmCurrentTransitionCondition),
        menuName = "Rentetor/FSM/" + nameof(FsmCurrentTransitionCondition))]
    public class FsmCurrentTransitionCondition : FsmCondition
    {
        #region Fields

        [SerializeField] private FiniteStateMachine _fsm;
        [SerializeField] private List<Transition> _validTransitions;
        #endregion

        public override bool IsValid()
        {
            return CheckCondition();
        }

        private bool CheckCondition()
        {
            // When no transition runs, CurrentTransition is null, so the result is true only if
            // the list holds a null entry.
            return _validTransitions.Contains(_fsm.CurrentTransition);
        }

        private List<Transition> GetTransitions()
        {
            return _fsm?.Transitions;
        }
    }
}
