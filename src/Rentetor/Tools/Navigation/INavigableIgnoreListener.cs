namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// Controller whose contexts navigable listeners do not follow.
    /// </summary>
    public interface INavigableIgnoreListener
    {
    }
}
