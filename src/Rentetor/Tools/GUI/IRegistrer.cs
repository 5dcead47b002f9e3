/*
 * Registers or unregisters an item, depending on the toggle flag.
 */
namespace Rentetor.Tools.GUI
{
    public interface IRegistrer<T>
    {
        void Register(T item, bool toggle);
    }
}
