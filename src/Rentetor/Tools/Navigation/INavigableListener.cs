/*
 * Reports whether it listens to a given navigable.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigableListener
    {
        bool IsListening(INavigable navigable);
    }
}
