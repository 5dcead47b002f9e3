/*
 * Specialises the asset-reference table base to atlased sprite references, leaving T to
 * subclasses.
 */
using UnityEngine.AddressableAssets;

namespace Rentetor.Tools.Tables
{
	public abstract class AtlasedSpriteReferenceTable<T> : AssetReferenceTable<T, AssetReferenceAtlasedSprite>
	{
	}
}
