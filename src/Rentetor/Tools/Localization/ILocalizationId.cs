/*
 * Exposes a localization id string.
 */
namespace Rentetor.Tools.Localization
{
    public interface ILocalizationId
    {
        string LocalizationId { get; }
    }
}
