/*
 * A message handler notified when navigation changes.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigationChangeHandler : IInterfaceMessageHandler
    {
        void OnNavigationChange();
    }
}
