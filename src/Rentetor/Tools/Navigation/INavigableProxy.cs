/*
 * A navigable that can hand out an underlying object of a requested type, plus a single-type
 * variant.
 */
namespace Rentetor.Tools.Navigation
{
    public interface INavigableProxy : INavigable
    {
        bool TryGet<T>(out T navigable);
    }
    public interface INavigableProxy<T>
    {
        bool TryGet(out T navigable);
    }
}
