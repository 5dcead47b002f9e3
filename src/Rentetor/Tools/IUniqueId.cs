/*
 * Exposes a string that serves as an object's unique identifier.
 */
namespace Rentetor.Tools
{
    public interface IUniqueId
    {
        string UniqueId { get; }
    }
}
