/*
 * Abstract asset condition that decides something about an InputControl; subclasses implement
 * Evaluate.
 */
using Rentetor.Tools.Condition;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs {
    [CreateAssetMenu(fileName = "InputControlCondition" + ".condition.asset", menuName = nameof(Rentetor) + "/Inputs/" + nameof(InputControlCondition))] 
    public abstract class InputControlCondition : RentetorScriptableObject, ICondition<InputControl> {
        public abstract bool Evaluate(InputControl inputControl);
    }
}
