/*
 * Defines an asset type, created from the navigation asset menu, that references a
 * NavigationContext.
 */
namespace Rentetor.Tools.Navigation
{
    [UnityEngine.CreateAssetMenu(fileName = "NavigationContextReference.asset", menuName = NavigationManager.MenuItem + nameof(NavigationContextReference))]
    public class NavigationContextReference : Rentetor.Tools.References.Reference<NavigationContext>
    {

    }
}
