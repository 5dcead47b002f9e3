/*
 * Receives per-update calls from a navigation context.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigableUpdate
    {
        void OnUpdate(NavigationContext context);
    }
}
