/*
 * Delegates selector evaluation to a LocalizationSourceAsset that is loaded through Addressables
 * on first use. WaitForCompletion blocks, so the first format that reaches this source waits for
 * the load. After that, the asset is kept in _loadedAsset and reused.
 */
using HSerializationHelper = Rentetor.Tools.Generic.SHSerializationHelper;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    [System.Serializable]
    public class LocalizationSourceAssetReference : ISource
    {
        [UnityEngine.SerializeField] private AssetReferenceT<LocalizationSourceAsset> _assetRef;
        private LocalizationSourceAsset _loadedAsset;

        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            if (_loadedAsset == null)
            {
                // Without a valid runtime key the selector is declined, and this check repeats on
                // every call because nothing is cached.
                if (_assetRef.RuntimeKeyIsValid())
                {
                    _loadedAsset = Addressables.LoadAssetAsync<LocalizationSourceAsset>(_assetRef.RuntimeKey)
                                               .WaitForCompletion();
                }
                else
                {
                    return false;
                }
            }

            return _loadedAsset.TryEvaluateSelector(selectorInfo);
        }
    }
}
