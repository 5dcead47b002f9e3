/*
 * A poolable selector entry bound to its selector and item through Setup.
 */
namespace Rentetor.Tools.GUI
{
    public interface ISelectorItem<T> : IPoolable
        where T : ISelectable
    {
        void Setup(ISelector<T> selector, T item);

        T Item { get; }
    }
}
