/*
 * Exposes a link string.
 */
namespace Rentetor.Tools.Localization
{
    public interface ILinkable
    {
        string Link { get; }
    }
}
