/*
 * Receives cancel from a navigation context.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigableCancel
    {
        void OnCancel(NavigationContext context);
    }
}
