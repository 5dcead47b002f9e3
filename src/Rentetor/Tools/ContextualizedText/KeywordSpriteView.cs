/*
 * Keyword UI element that shows a sprite chosen by the keyword's unique id from a sprite reference
 * table and loaded through Addressables. Each set up and OnDestroy release the sprite loaded
 * before, so at most one handle is held.
 */
using Rentetor.Tools.Tables;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rentetor.Tools.ContextualizedText
{
    internal class KeywordSpriteView : KeywordUiElement
    {
        [SerializeField]
        private IdAtlasedSpriteReferenceTable _table;
        [SerializeField]
        private SpriteTarget _target;
        
        /// <summary>
        /// AsyncOperationHandle is a struct, so this flag records whether a handle is held and
        /// still has to be released.
        /// </summary>
        private bool _hasLoadSpriteAsyncOperation;
        private AsyncOperationHandle<Sprite> _loadSpriteAsyncOperation;

        private void OnDestroy()
        {
            UnloadSprite();
        }

        protected override void SetUp(ContextualizableKeyword sheet)
        {
            UnloadSprite();
            if (sheet == null || !_table.TryGetValue(sheet.UniqueId, out var assetReference))
            {
                _target.SafeSetValue(null);
                return;
            }
            
            _loadSpriteAsyncOperation = Addressables.LoadAssetAsync<Sprite>(assetReference.RuntimeKey);
            _hasLoadSpriteAsyncOperation = true;
            // Blocks until the load finishes, so the sprite is set before SetUp returns.
            _loadSpriteAsyncOperation.WaitForCompletion();
            _target.SafeSetValue(_loadSpriteAsyncOperation.Result);
        }

        private void UnloadSprite()
        {
            if (!_hasLoadSpriteAsyncOperation)
            {
                return;
            }
            // The target is cleared before the release so it never keeps showing a released
            // sprite.
            _target.SafeSetValue(null);
            Addressables.Release(_loadSpriteAsyncOperation);
            _hasLoadSpriteAsyncOperation = false;
        }
    }
}
