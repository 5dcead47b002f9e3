/*
 * Base component for objects whose InputAction can be replaced through OverrideAction.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Controls
{
    public abstract class ActionTrigger : MonoBehaviour
    {
        public abstract void OverrideAction(InputAction action);   
    }
}
