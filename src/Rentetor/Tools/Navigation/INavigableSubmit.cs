/*
 * Receives submit from a navigation context.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigableSubmit
    {
        void OnSubmit(NavigationContext context);
    }
}
