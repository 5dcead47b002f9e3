/*
 * Exposes a style name.
 */
namespace Rentetor.Tools.Localization
{
    public interface IStylisable
    {
        string StyleName { get; }
    }
}
