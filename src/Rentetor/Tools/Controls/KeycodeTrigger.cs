/*
 * Base component for objects whose key can be replaced through OverrideKeyCode.
 */
using UnityEngine;

namespace Rentetor.Tools.Controls
{
    public abstract class KeycodeTrigger : MonoBehaviour
    {
        public abstract void OverrideKeyCode(KeyCode key);
    }
}
