/*
 * Registers each listed transition view with a flow post-processor while this component is enabled
 * and unregisters them when it is disabled, so registration follows the component's active state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    internal class RegisterTransitionView : MonoBehaviour
    {
        [SerializeField] private ReferenceFlowPostProcessor _reference;
        [SerializeField] private List<TransitionView> _transitions;
        private void OnEnable()
        {
            Register(true);
        }
        private void OnDisable()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            foreach (TransitionView view in _transitions)
                _reference.Register(view, toggle);
        }
    }
}
