/*
 * An object with a unique id that also has a display name.
 */
namespace Rentetor.Tools
{
    public interface IContextualizable : IUniqueId
    {
        string DisplayName { get; }
    }
}
