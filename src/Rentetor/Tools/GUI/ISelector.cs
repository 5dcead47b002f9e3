/*
 * Receives the item to select from a selector item.
 */
namespace Rentetor.Tools.GUI
{
    public interface ISelector<T> where T : ISelectable
    {
        void Select(T item);
    }
}
