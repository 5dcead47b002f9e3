/*
 * On Start this initialises the assigned FSM and requests the entry state, if one is set.
 */
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/"+nameof(InitFSM))]
    public class InitFSM : MonoBehaviour
    {
        #region Fields
        [SerializeField] private FiniteStateMachine _fsm;
        [SerializeField] private State _entryState;
        [SerializeField] private bool _resetFsmOnExit;
        #endregion

        #region Methods

        private void Start()
        {
            Init();
        }

        #endregion

        #region Getter / Setter

        private List<State> GetStates => _fsm.States;


        #endregion

        #region Init

        private void Init()
        {
            // Init must come first, because it resets the current state and transition before the
            // request looks up a transition from the null state.
            _fsm.Init();
            if (_entryState != null)
            {
                _fsm.Request(_entryState);
            }
        }
        #endregion
    }
}
