/*
 * A condition that holds while this component is active and enabled; it announces true when
 * enabled and false when disabled.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    [AddComponentMenu("Rentetor/GUI/" + "StateConditionActivation")]
    internal class StateConditionActivation : StateCondition
    {
        private void OnEnable()
        {
            CallOnConditionChange(true);
        }

        private void OnDisable()
        {
            CallOnConditionChange(false);
        }

        protected override bool CheckCondition()
        {
            return isActiveAndEnabled;
        }
    }
}
