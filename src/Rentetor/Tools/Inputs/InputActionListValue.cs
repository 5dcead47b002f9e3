/*
 * Declares a ScriptableObject asset, creatable from the asset menu, that holds a list of input
 * action references, and a serializable reference type over it that can also be built from a plain
 * list.
 */
using Values;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    [CreateAssetMenu(fileName = "InputActionListValue", menuName = "Rentetor/Values/InputActionListValue")]
    public class InputActionListValue : ListValue<InputActionReference>
    {

    }
    [System.Serializable] public class InputActionListValueRef : ValueReference<List<InputActionReference>, InputActionListValue>
    {
        public InputActionListValueRef(List<InputActionReference> value) : base(value)
        {
        }
    }
}
