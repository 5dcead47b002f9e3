/*
 * Transition that applies each listed input action map state in order when run. The coroutine ends
 * right after, so every state takes effect in its first step.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.FSM;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.Inputs
{
    internal class InputMapActivationTransition : TransitionView
    {
        #region Serialized Fields
        [SerializeField] private List<InputActionMapState> _maps;
        #endregion
        protected override IEnumerator GetRun()
        {
            foreach (var state in _maps)
            {
                state.Apply();
            }
            
            yield break;
        }
    }
}
