/*
 * Builds variable metadata for a localized handler, starting from a base description.
 */
namespace Rentetor.Tools.Localization
{
    public interface IVariableDescription
    {
        SVariableMetadata GetVariableDescription(LocalizedHandler handler, SVariableMetadata baseDescription);
    }
}
