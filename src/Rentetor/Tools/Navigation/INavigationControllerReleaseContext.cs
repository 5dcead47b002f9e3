/*
 * Notified when a navigation context is released.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigationControllerReleaseContext
    {
        void OnReleaseContext(NavigationContext context);
    }
}
