/*
 * Limits the context view to contexts controlled by a NavigationStateController; null is rejected.
 */
namespace Rentetor.Tools.Navigation
{
    public abstract class ANavigationStateControllerView : ANavigationContextView
    {
        protected override bool TryViewContext(NavigationContext context)
        {
            return context?.Controller is NavigationStateController;
        }
    }
}
