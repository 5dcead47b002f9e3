/*
 * Drives a CanvasGroup's interactable and blocksRaycasts flags from the state machine activity
 * that the base listener reports. Activity changes are applied directly. When
 * _applyDuringTransitions is set, the group is also switched off while a transition runs and
 * restored when it ends. Each flag is written only if its own control toggle is on.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/CanvasGroupFsmActivityListener")]
    public class CanvasGroupFsmActivityListener : FsmActivityListener
    {
        [SerializeField] private CanvasGroup _group;
        [SerializeField] private bool _applyDuringTransitions;
        [SerializeField] private bool _controlInteractable;
        [SerializeField] private bool _controlRaycast;

        protected override void OnActivityChanged(bool isActive)
        {
            if (_group.IsNull())
                return;

            SetupGroup(isActive);
        }

        protected override void OnTransitionRunning(bool transitionRunning)
        {
            if (_group.IsNull() || !_applyDuringTransitions)
                return;

            // While a transition runs this passes false even when active; when the transition ends
            // (false) it passes IsActive again.
            SetupGroup(IsActive && !transitionRunning);
        }

        private void SetupGroup(bool isActive)
        {
            if (_controlInteractable)
                _group.interactable = isActive;

            if (_controlRaycast)
                _group.blocksRaycasts = isActive;
        }
    }
}
