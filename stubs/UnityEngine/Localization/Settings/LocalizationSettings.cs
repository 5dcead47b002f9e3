// Stand-in for UnityEngine.Localization.Settings.LocalizationSettings, ILocalesProvider and LocalesProvider
// (Unity's Localization package): the available locales, the selected and project locales, the string and
// asset databases, the global metadata and the locale-changed events. Initialization completes at once;
// the selected locale defaults to the project locale, then to the first available one.
using System;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.Metadata;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Settings
{
    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }

        Locale GetLocale(LocaleIdentifier id);

        void AddLocale(Locale locale);

        bool RemoveLocale(Locale locale);
    }

    [Serializable]
    public class LocalesProvider : ILocalesProvider
    {
        private readonly List<Locale> _locales = new List<Locale>();

        public List<Locale> Locales => _locales;

        /// <summary>The locale with this code, else one with the same culture, else null.</summary>
        public Locale GetLocale(LocaleIdentifier id)
        {
            foreach (var locale in _locales)
            {
                if (locale != null && locale.Identifier == id)
                {
                    return locale;
                }
            }

            var culture = id.CultureInfo;
            if (culture == null)
            {
                return null;
            }

            foreach (var locale in _locales)
            {
                if (locale != null && Equals(locale.Identifier.CultureInfo, culture))
                {
                    return locale;
                }
            }

            return null;
        }

        public Locale GetLocale(string code) => GetLocale(new LocaleIdentifier(code));

        public void AddLocale(Locale locale)
        {
            if (locale != null && !_locales.Contains(locale))
            {
                _locales.Add(locale);
            }
        }

        public bool RemoveLocale(Locale locale) => _locales.Remove(locale);
    }

    public class LocalizationSettings : ScriptableObject
    {
        private static LocalizationSettings _instance;

        [SerializeReference] private ILocalesProvider _availableLocales = new LocalesProvider();
        [SerializeField] private LocalizedStringDatabase _stringDatabase = new LocalizedStringDatabase();
        [SerializeField] private LocalizedAssetDatabase _assetDatabase = new LocalizedAssetDatabase();
        [SerializeField] private MetadataCollection _metadata = new MetadataCollection();
        [SerializeField] private LocaleIdentifier _projectLocaleIdentifier;
        private Locale _selectedLocale;

        public event Action<Locale> OnSelectedLocaleChanged;

        /// <summary>The active settings; a new empty one is made on first use when none was set.</summary>
        public static LocalizationSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Unity first looks for the project's localization settings asset, but this
                    // stub never does, so unless Instance is assigned, the settings start with no
                    // locales and no project locale.
                    _instance = CreateInstance<LocalizationSettings>();
                    _instance.name = "Default Localization Settings";
                }

                return _instance;
            }
            set => _instance = value;
        }

        internal static bool HasStringDatabase => _instance != null && _instance._stringDatabase != null;

        public static ILocalesProvider AvailableLocales
        {
            get => Instance.GetAvailableLocales();
            set => Instance.SetAvailableLocales(value);
        }

        public static LocalizedStringDatabase StringDatabase
        {
            get => Instance.GetStringDatabase();
            set => Instance.SetStringDatabase(value);
        }

        public static LocalizedAssetDatabase AssetDatabase
        {
            get => Instance.GetAssetDatabase();
            set => Instance.SetAssetDatabase(value);
        }

        public static Locale SelectedLocale
        {
            get => Instance.GetSelectedLocale();
            set => Instance.SetSelectedLocale(value);
        }

        public static AsyncOperationHandle<Locale> SelectedLocaleAsync => Completed(SelectedLocale);

        public static Locale ProjectLocale
        {
            get => Instance.GetProjectLocale();
            set => Instance.SetProjectLocale(value);
        }

        public static MetadataCollection Metadata => Instance.GetMetadata();

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation => Instance.GetInitializationOperation();

        public static event Action<Locale> SelectedLocaleChanged
        {
            add => Instance.OnSelectedLocaleChanged += value;
            remove => Instance.OnSelectedLocaleChanged -= value;
        }

        public ILocalesProvider GetAvailableLocales() => _availableLocales ??= new LocalesProvider();

        public void SetAvailableLocales(ILocalesProvider available) => _availableLocales = available;

        public LocalizedStringDatabase GetStringDatabase() => _stringDatabase;

        public void SetStringDatabase(LocalizedStringDatabase database) => _stringDatabase = database;

        public LocalizedAssetDatabase GetAssetDatabase() => _assetDatabase;

        public void SetAssetDatabase(LocalizedAssetDatabase database) => _assetDatabase = database;

        public MetadataCollection GetMetadata() => _metadata;

        /// <summary>Completes at once: the stand-in has nothing to load.</summary>
        public AsyncOperationHandle<LocalizationSettings> GetInitializationOperation() => Completed(this);

        /// <summary>The selected locale; when none is selected yet, the project locale or else the first available one.</summary>
        public Locale GetSelectedLocale()
        {
            if (_selectedLocale == null)
            {
                var locales = GetAvailableLocales().Locales;
                // Unity picks the startup locale through its startup locale selectors, such as the
                // command line, the system language or a saved choice; this stub skips them and
                // takes the project locale, else the first available one.
                _selectedLocale = GetProjectLocale() ?? (locales.Count > 0 ? locales[0] : null);
            }

            return _selectedLocale;
        }

        public AsyncOperationHandle<Locale> GetSelectedLocaleAsync() => Completed(GetSelectedLocale());

        /// <summary>Selects the locale and raises OnSelectedLocaleChanged when it changed.</summary>
        public void SetSelectedLocale(Locale locale)
        {
            if (_selectedLocale == locale)
            {
                return;
            }

            _selectedLocale = locale;
            OnSelectedLocaleChanged?.Invoke(locale);
        }

        public Locale GetProjectLocale() => GetAvailableLocales().GetLocale(_projectLocaleIdentifier);

        public void SetProjectLocale(Locale locale) => _projectLocaleIdentifier = locale != null ? locale.Identifier : default;

        internal static AsyncOperationHandle<T> Completed<T>(T result) => Addressables.ResourceManager.CreateCompletedOperation(result, null);
    }

    /// <summary>How a missing entry is looked up in other locales.</summary>
    public enum FallbackBehavior
    {
        /// <summary>As the database's UseFallback says.</summary>
        UseProjectSettings,

        /// <summary>Don't look elsewhere.</summary>
        DontUseFallback,

        /// <summary>Look in the project locale.</summary>
        UseFallback
    }

    [Flags]
    public enum MissingTranslationBehavior
    {
        ShowMissingTranslationMessage = 1,
        PrintWarning = 2
    }
}
