/*
 * Wraps an Addressables reference to a LocalizationFormatterAsset so it can sit in a formatter
 * list. The asset is loaded synchronously on first use, and names and evaluation are passed on to
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    [System.Serializable]
    public class LocalizationFormatterAssetReference : IFormatter
    {
        [SerializeField] private AssetReferenceT<LocalizationFormatterAsset> _assetRef;

        private LocalizationFormatterAsset _loadedAsset;

        public string[] Names
        {
            get
            {
                LoadAsset();
                return _loadedAsset.Safe()?.Names;
            }
            set
            {
                // Setting Names before any load is ignored, because the setter does not call
                // LoadAsset.
                if (_loadedAsset.IsNull()) return;
                _loadedAsset.Names = value;
            }
        }


        public bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            LoadAsset();
            return _loadedAsset?.TryEvaluateFormat(formattingInfo) == true;
        }

        private void LoadAsset()
        {
            // The asset loads only while _loadedAsset is still null, and WaitForCompletion blocks
            // until it is ready. An invalid runtime key leaves _loadedAsset null, so Names is null
            // and evaluation returns false.
            if (_loadedAsset == null && _assetRef.RuntimeKeyIsValid())
            {
                _loadedAsset = Addressables.LoadAssetAsync<LocalizationFormatterAsset>(_assetRef.RuntimeKey).WaitForCompletion();
            }
        }
    }
}
