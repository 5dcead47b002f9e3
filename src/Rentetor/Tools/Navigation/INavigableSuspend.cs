/*
 * Receives suspend from a navigation context.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigableSuspend
    {
        void OnSuspend(NavigationContext context);
    }
}
