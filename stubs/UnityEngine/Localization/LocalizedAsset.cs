// Stand-in for UnityEngine.Localization.LocalizedAssetBase and LocalizedAsset<TObject> (Unity's
// Localization package): a reference to an asset table entry that gives the asset for the selected (or
// overriding) locale. While AssetChanged has listeners, it follows locale changes.
using System;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    [Serializable]
    public abstract class LocalizedAssetBase : LocalizedReference
    {
    }

    [Serializable]
    public class LocalizedAsset<TObject> : LocalizedAssetBase where TObject : Object
    {
        public delegate void ChangeHandler(TObject value);

        private ChangeHandler _assetChanged;
        private bool _listening;

        /// <summary>Raised with the asset; a new listener gets the current asset at once (nothing for an empty reference).</summary>
        public event ChangeHandler AssetChanged
        {
            add
            {
                if (value == null)
                {
                    return;
                }

                _assetChanged += value;
                if (!_listening)
                {
                    _listening = true;
                    LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
                }

                if (!IsEmpty)
                {
                    value(LoadAsset());
                }
            }
            remove
            {
                _assetChanged -= value;
                if (_assetChanged == null && _listening)
                {
                    _listening = false;
                    LocalizationSettings.SelectedLocaleChanged -= OnSelectedLocaleChanged;
                }
            }
        }

        public bool HasChangeHandler => _assetChanged != null;

        /// <summary>The asset for the locale in use, or null when the table or entry is missing.</summary>
        public TObject LoadAsset()
        {
            if (IsEmpty)
            {
                return null;
            }

            return LocalizationSettings.AssetDatabase.GetLocalizedAsset<TObject>(TableReference, TableEntryReference, UsedLocale, FallbackState);
        }

        public AsyncOperationHandle<TObject> LoadAssetAsync() => LocalizationSettings.Completed(LoadAsset());

        protected internal override void ForceUpdate()
        {
            if (_assetChanged != null && !IsEmpty)
            {
                _assetChanged(LoadAsset());
            }
        }

        private void OnSelectedLocaleChanged(Locale locale)
        {
            if (LocaleOverride == null)
            {
                ForceUpdate();
            }
        }
    }
}
