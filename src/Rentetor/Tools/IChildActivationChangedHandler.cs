/*
 * An interface message handler notified when a child's activation changes.
 */
using UnityEngine.EventSystems;

namespace Rentetor.Tools
{
    public interface IChildActivationChangedHandler : IInterfaceMessageHandler
    {
        void OnChildActivationChanged();
    }
}
