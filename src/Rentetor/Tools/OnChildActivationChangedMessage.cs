using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    ///     Notifies the parents when this object gets enabled or disabled
    /// </summary>
    public class OnChildActivationChangedMessage : MonoBehaviour
    {
        private void OnEnable()
        {
            SendMessage();
        }

        private void OnDisable()
        {
            SendMessage();
        }

        /// <summary>
        /// ExecuteInParent starts from the parent, so the handler on this object itself is not
        /// notified.
        /// </summary>
        private void SendMessage()
        {
            InterfaceMessage.ExecuteInParent(gameObject, ChildActivationInterfaceMessage.ChildActivationHandler);
        }
    }
}
