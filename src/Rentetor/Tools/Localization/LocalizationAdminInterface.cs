/*
 * Draws an IMGUI admin window that shows the selected locale and offers one button per available
 * locale to switch to it. The locale list is taken when the window is enabled and cleared when it
 * is disabled; it is not refreshed while the window stays open. Nothing is drawn while _settings
 * is unset, and only a notice is shown until localization has finished initializing.
 */
using Rentetor.Tools.IMGUI;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rentetor.Tools.Localization
{
    public class LocalizationAdminInterface : BaseAdminInterface
    {
        [SerializeField]
        private LocalizationSettings _settings;

        private System.Collections.Generic.List<Locale> _locales;
        private System.Collections.Generic.List<Locale> Locales => _locales ??= new System.Collections.Generic.List<Locale>();

        protected override void OnWindowEnabled()
        {
            base.OnWindowEnabled();
            if (_settings == null) return;
            Register(true);
            var locales = Locales;
            locales.Clear();
            // Snapshot of the available locales at enable time; locales added later appear only
            // after the window is re-enabled.
            locales.AddRange(_settings.GetAvailableLocales().Locales);
        }

        protected override void OnWindowDisabled()
        {
            Locales.Clear();
            Register(false);
            base.OnWindowDisabled();
        }

        protected override void DrawTool(int windowID)
        {
            if (_settings == null)
                return;

            var initOp = _settings.GetInitializationOperation();
            // Until initialization is done the selected and available locales may not be ready, so
            // only a notice is shown.
            if (initOp.IsDone == false)
            {
                GUILayout.Label("Localization isn't initialized yet.");
                return;
            }

            var currentLocale = _settings.GetSelectedLocale();
            GUILayout.Label("Current selected locale \"" + currentLocale?.name + "\"");

            var locales = Locales;
            foreach (Locale locale in locales)
            {
                bool oldEnabled = UnityEngine.GUI.enabled;
                // The button for the locale that is already selected is greyed out, so clicking it
                // cannot select it again.
                UnityEngine.GUI.enabled = currentLocale != locale;
                if (GUILayout.Button(locale.name))
                {
                    _settings.SetSelectedLocale(locale);
                }
                // Restores the previous enabled state so controls drawn afterwards are not
                // affected.
                UnityEngine.GUI.enabled = oldEnabled;
            }
        }


        /// <summary>
        /// Subscribes to the selected-locale event when toggle is true and unsubscribes when it is
        /// false.
        /// </summary>
        private void Register(bool toggle)
        {
            if (_settings == null)
                return;

            if (toggle)
                _settings.OnSelectedLocaleChanged += Settings_OnSelectedLocaleChanged;
            else
                _settings.OnSelectedLocaleChanged -= Settings_OnSelectedLocaleChanged;
        }

        private void Settings_OnSelectedLocaleChanged(Locale obj)
        {
        }
    }
}
