/*
 * Receives tab from a navigation context.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigableTab
    {
        void OnTab(NavigationContext context);
    }
}
