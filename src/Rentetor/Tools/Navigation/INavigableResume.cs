/*
 * Receives resume from a navigation context.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigableResume
    {
        void OnResume(NavigationContext context);
    }
}
