namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// Marker for objects registered as views of a context or a navigable; they receive the
    /// navigation messages of the interfaces they implement.
    /// </summary>
    public interface INavigationView
    {
    }
}
