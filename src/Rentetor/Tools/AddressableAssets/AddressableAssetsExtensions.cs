/*
 * Extension helpers around Unity Addressables. SLoadAddressableScope loads an asset synchronously
 * and releases that load when disposed. TryInstantiateAsPrefabAsync keeps its async handle in the
 * caller's ref argument, so the caller owns the handle between calls. It either reuses a finished
 * instance or releases a valid earlier handle before starting a new one. TryGetSpriteAtlas with an
 * atlas list searches the given atlases for one that can bind a sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;

namespace Rentetor.Tools.AddressableAssets
{
    public static class AddressableAssetsExtensions
    {
        /// <summary>
        /// Returns a scope whose constructor blocks until the asset is loaded; wrap it in a using
        /// statement so Dispose releases the load handle.
        /// </summary>
        public static SLoadAddressableScope<T> LoadAddressableScope<T>(this AssetReferenceT<T> asset) where T : Object
        {
            return new SLoadAddressableScope<T>(asset);
        }

        public static bool TryCreateAARef<T, TReference>(this T asset, out TReference reference)
            where T : Object
            where TReference : AssetReference, new()
        {
            reference = default;
            return false;
        }

        /// <summary>
        /// A valid, finished handle whose result has component T is reused without instantiating
        /// again. Otherwise the old instance is released and a new one is instantiated under
        /// parent. If waitForCompletion is false and the new operation is still running, it returns
        /// true with a default component, so the caller must check again later with the same
        /// handle.
        /// </summary>
        public static bool TryInstantiateAsPrefabAsync<T>(this AssetReferenceGameObject prefabReference, Transform parent, ref AsyncOperationHandle<GameObject> asyncOpHandle, out T component, bool waitForCompletion = true) where T : Component
        {
            if (asyncOpHandle.IsValid())
            {
                // A valid handle that is unfinished, or whose result lacks T, falls through and is
                // released before the new instantiate.
                if (asyncOpHandle.IsDone && asyncOpHandle.Result.TryGetComponent(out component))
                    return true;

                Addressables.ReleaseInstance(asyncOpHandle);
            }

            asyncOpHandle = Addressables.InstantiateAsync(prefabReference, parent);
            if (!asyncOpHandle.IsValid())
            {
                component = default;
                return false;
            }
            if (!asyncOpHandle.IsDone && !waitForCompletion)
            {
                component = default;
                return true;
            }

            // Blocks until instantiation completes, then looks for T on the resulting GameObject.
            var result = asyncOpHandle.WaitForCompletion();
            if (asyncOpHandle.IsDone)
                return asyncOpHandle.Result.TryGetComponent(out component);
            return result.TryGetComponent(out component);
        }

        /// <summary>
        /// Returns the first atlas in iteration order whose CanBindTo accepts the sprite. A null
        /// list or no match gives false and a null atlas.
        /// </summary>
        public static bool TryGetSpriteAtlas(this Sprite sprite, System.Collections.Generic.IEnumerable<SpriteAtlas> atlases, out SpriteAtlas atlas)
        {
            atlas = null;
            if (atlases == null)
                return false;

            foreach (var item in atlases)
                if (item.CanBindTo(sprite))
                {
                    atlas = item;
                    return true;
                }

            return false;
        }

        public static bool TryGetSpriteAtlas(this Sprite sprite, out SpriteAtlas atlas)
        {
            atlas = null;
            return false;
        }

        public static bool TryCreateAtlasedRefeference(this Sprite sprite, out AssetReferenceAtlasedSprite reference)
        {
            reference = null;
            if (sprite.TryGetSpriteAtlas(out var atlas))
                return TryCreateAtlasedRefeference(sprite, atlas, out reference);

            return false;
        }
        public static bool TryCreateAtlasedRefeference(this Sprite asset, SpriteAtlas atlas, out AssetReferenceAtlasedSprite reference)
        {
            reference = null;
            return false;
        }

        public static bool TryGetSafeEditorSpriteMap(this SpriteAtlas atlas, out IReadOnlyDictionary<string, Sprite> map)
        {
            map = null;
            return false;
        }

        public static bool TryGetSafeEditorAsset(this AssetReferenceAtlasedSprite reference, out Sprite sprite)
        {
            sprite = null;
            return sprite.IsNotNull();
        }
    }

    /// <summary>
    /// Keeps the load handle so Dispose releases exactly the load this scope started; value is
    /// already filled once the constructor returns.
    /// </summary>
    public struct SLoadAddressableScope<T> : System.IDisposable where T : Object
    {
        AsyncOperationHandle<T> _load;
        public T value;

        public SLoadAddressableScope(AssetReferenceT<T> asset)
        {
            _load = asset.LoadAssetAsync();
            value = _load.WaitForCompletion();
        }
        public void Dispose()
        {
            Addressables.Release(_load);
        }
    }
}
