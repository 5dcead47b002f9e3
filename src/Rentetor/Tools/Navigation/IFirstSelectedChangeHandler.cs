/*
 * A message handler notified when the first selected item changes.
 */
namespace Rentetor.Tools.Navigation
{
    public interface IFirstSelectedChangeHandler : IInterfaceMessageHandler
    {
        void OnFirstSelectedChange();
    }
}
