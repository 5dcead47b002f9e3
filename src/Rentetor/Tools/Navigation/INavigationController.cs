/*
 * Exposes the navigation context it controls.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigationController
    {
        NavigationContext Context { get; }
    }
}
