/*
 * Defines an asset type, creatable from the editor menu, that holds a shared list of addressable
 * atlased-sprite references.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/AssetReferenceAtlasedSpriteListValue")]
    public class AssetReferenceAtlasedSpriteListValue : ListValue<AssetReferenceAtlasedSprite>
    {
    }
}
