/*
 * Binds the generic contextualizable asset wrapper to KeywordAsset.
 */
namespace Rentetor.Tools.ContextualizedText
{
    public class KeywordAssetContextualizableWrapper : ContextualizableAssetWrapper<KeywordAsset> { }
}
