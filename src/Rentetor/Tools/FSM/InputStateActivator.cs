/*
 * A state activator holding a list of conditions. IsValid returns true when the list is null or
 * empty, and otherwise only when every condition reports valid, stopping at the first invalid one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/InputStateActivator")]
    public class InputStateActivator : StateActivator
    {
        [SerializeField] private List<FsmCondition> _conditions;

        void Update()
        {
            bool toggle = CanActivate;
        }

        bool IsValid()
        {
            if (_conditions.IsNullOrEmpty())
                return true;

            foreach (var c in _conditions)
            {
                if (!c.IsValid())
                    return false;
            }

            return true;
        }
    }
}
