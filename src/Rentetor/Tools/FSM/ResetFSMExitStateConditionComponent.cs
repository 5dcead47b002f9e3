/*
 * Resets every listed FSM exit-state condition each time this component is enabled, including the
 * first enable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    internal class ResetFSMExitStateConditionComponent : MonoBehaviour
    {
        [SerializeField] private List<FsmExitStateCondition> _conditions;

        private void OnEnable()
        {
            foreach (FsmExitStateCondition condition in _conditions)
                condition.ResetCondition();
        }

    }
}
