/*
 * Post-process step that initialises an inactive FSM, requests its entry state, and can make the
 * flow wait until the FSM becomes active. It is skipped entirely when there is no target or the
 * target is already active.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using UnityEngine;
namespace Rentetor.Tools.FSM
{
    [CreateAssetMenu(
        fileName = "InitFSMProcessor.flow.asset",
        menuName = FlowPostProcessor.MenuName + nameof(InitFSMProcessor))]
    internal class InitFSMProcessor : FlowPostProcessor
    {
        #region Field

        [SerializeField] private bool _wait = true;
        [SerializeField] private bool _resetPause = true;
        
        [SerializeField] private FiniteStateMachine _targetFSM;
        [SerializeField] private State _entryState;
        #endregion

        protected override bool PostProcess(out IEnumerator postProcess)
        {
            if (_targetFSM.IsNull() || _targetFSM.IsActive)
            {
                postProcess = null;
                return false;
            }
            // With _resetPause true this forces Paused to false, which matters because Request
            // refuses while paused; with false, Paused stays as it is.
            _targetFSM.Paused &= !_resetPause;
            _targetFSM.Init();
            if (_entryState != null)
            {
                _targetFSM.Request(_entryState);
            }

            // Without waiting it reports no work, so the flow goes on immediately while the entry
            // transition may still be running.
            if (!_wait)
            {
                postProcess = null;
                return false;
            }
            
            postProcess = WaitActivation();
            return true;
        }

        /// <summary>
        /// Polls once per frame until the FSM has a current state.
        /// </summary>
        protected IEnumerator WaitActivation()
        {
            while (_wait && !_targetFSM.IsActive)
            {
                yield return null;
            }
        }

        #region Getter/Setter
        
        private List<State> GetTargetStates => _targetFSM.Safe()?.States;
        
        #endregion
    }
}
