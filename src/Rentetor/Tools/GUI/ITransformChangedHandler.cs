/*
 * An interface message handler called when a transform changes.
 */
namespace Rentetor.Tools.GUI
{
    public interface ITransformChangedHandler : IInterfaceMessageHandler
    {
        void OnTransformChanged();
    }
}
