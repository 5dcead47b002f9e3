/*
 * A navigation view that registers and unregisters navigation contexts.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigationContextView : INavigationView
    {
        void RegisterContext(NavigationContext context);
        void UnRegisterContext(NavigationContext context);
    }
}
