namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// Navigable that groups leave out of their items, together with what it holds.
    /// </summary>
    public interface INavigableExcludeFromGroup : INavigable
    {
    }
}
