/*
 * Keeps a TextMesh Pro font's fallback table in step with the selected locale, both in play mode
 * and in the editor. When the localized FallbackFonts asset changes, the root font's table is
 * cleared and refilled from it. Every active TMP_Text that uses that font is then marked dirty so
 * it redraws. Switching to a locale other than the last applied one clears the table until the new
 * asset arrives.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Rentetor.Tools.Localization
{
    [ExecuteAlways]
    internal class LocalizedFallbackFonts : MonoBehaviour
    {
        [SerializeField] private TMP_FontAsset _root = default;
        [SerializeField] private LocalizedAsset<FallbackFonts> _fallback = new LocalizedAsset<FallbackFonts>();
        
        /// <summary>
        /// Records the locale that was selected when fallbacks were last applied, so selecting it
        /// again does not clear the table.
        /// </summary>
        private LocaleIdentifier _lastAppliedLocale = default;
        private FallbackFonts _applied = default;
            
        private void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
            _fallback.AssetChanged += FallBackChanged;
        }

        private void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
            _fallback.AssetChanged -= FallBackChanged;
        }

        private void OnLocaleChanged(Locale locale)
        {
            if (locale.Identifier == _lastAppliedLocale) return;
            _root.Safe()?.fallbackFontAssetTable?.Clear();
        }

        /// <summary>
        /// Reapplies the last received asset. It does nothing while the component is inactive or
        /// disabled.
        /// </summary>
        private void RefreshRoot()
        {
            if (!isActiveAndEnabled) return;
            FallBackChanged(_applied);
        }

        private void FallBackChanged(FallbackFonts value)
        {
            _lastAppliedLocale = LocalizationSettings.SelectedLocale.Identifier;
            _applied = value;
            
            if (_root.IsNull()) return;

            var table = _root.fallbackFontAssetTable;
            table.Clear();
            
            value.Safe()?.Fill(table);

            var texts = FindObjectsByType<TMP_Text>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
            foreach (var text in texts)
            {
                if (text.font != _root) continue;
                text.SetAllDirty();
            }
        }
    }
}
