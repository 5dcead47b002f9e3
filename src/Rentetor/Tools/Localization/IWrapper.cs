/*
 * Holds a wrapped object that can be read and replaced.
 */
namespace Rentetor.Tools.Localization
{
    public interface IWrapper
    {
        object Item { get; set; }
    }
}
