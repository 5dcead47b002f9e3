/*
 * Receives deselection from a navigation context.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigableDeselect
    {
        void OnDeselect(NavigationContext context);
    }
}
