/*
 * Serializable reference to a state that lets other code find controllers registered on it and
 * detach or reattach them.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Rentetor.Tools.FSM
{
    [System.Serializable]
    public class StateControllerProxy
    {
        [SerializeField] private FiniteStateMachine _fsm = default;
        [SerializeField] private State _state = default;

        public bool TryGetController<T>(out T controller) where T : StateController => _state.TryGetController(out controller);
        public void FillControllers<T>(List<T> controllers) where T : StateController => _state.FillControllers(controllers);
        /// <summary>
        /// If controller is null, a registered one of type T is looked up first; registration uses
        /// the inverse of toggle, so true unregisters and false registers.
        /// </summary>
        public bool TryPop<T>(ref T controller, bool toggle) where T : StateController
        {
            if (controller.IsNull() && !_state.TryGetController(out controller))
                return false;
            _state.RegisterController(controller, !toggle);
            return true;
        }

        public bool TryReplace<T, U>(T replace, out U poped)
            where T : StateController
            where U : StateController
        {
            poped = default;
            // Unregisters replace (or, if null, a T found on the state), then looks up a U on the
            // state and registers it, returning it through poped; returns false when no U is
            // found.
            TryPop(ref replace, true);
            return TryPop(ref poped, false);
        }


        private List<State> GetFsmStates() => _fsm?.States;
        private List<State> GetFsmStatesWithNull()
        {
            var result = new List<State>(GetFsmStates());
            result.Insert(0, null);
            return result;
        }
    }
}
