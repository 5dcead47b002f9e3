using UnityEngine;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// Base of the components a navigation state controller requires beside it.
    /// </summary>
    public abstract class AStateControllerListener : MonoBehaviour
    {
    }
}
