/*
 * Notified of input field changes in a navigation context.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigationInputFieldChange
    {
        void OnInputFieldChange(NavigationContext context);
    }
}
