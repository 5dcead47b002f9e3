// Stand-in only (no Unity counterpart): sets up localization in code, as Unity's settings asset and
// Addressables-loaded tables would. It makes the active LocalizationSettings, its locales, and string and
// asset tables registered in the catalog the databases search; StandIn.Host.Reset clears it all.
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.SmartFormat.Extensions;
using UnityEngine.Localization.Tables;

namespace StandIn
{
    public static class LocalizationSetup
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Host.Resetting += Reset;
        }

        /// <summary>
        /// Makes new settings the active ones, with a locale for each code: the first is the project
        /// locale and is selected.
        /// </summary>
        public static LocalizationSettings CreateSettings(params string[] localeCodes)
        {
            var settings = ScriptableObject.CreateInstance<LocalizationSettings>();
            settings.name = "Localization Settings";
            LocalizationSettings.Instance = settings;

            foreach (var code in localeCodes)
            {
                AddLocale(code);
            }

            if (localeCodes.Length > 0)
            {
                var first = settings.GetAvailableLocales().GetLocale(localeCodes[0]);
                settings.SetProjectLocale(first);
                settings.SetSelectedLocale(first);
            }

            return settings;
        }

        /// <summary>The available locale with this code, created and added when missing.</summary>
        public static Locale AddLocale(string code)
        {
            var locales = LocalizationSettings.AvailableLocales;
            var locale = locales.GetLocale(new LocaleIdentifier(code));
            if (locale == null || locale.Identifier.Code != code)
            {
                locale = Locale.CreateLocale(code);
                locales.AddLocale(locale);
            }

            return locale;
        }

        /// <summary>The shared data of the collection, taken from a registered table or created.</summary>
        public static SharedTableData GetOrCreateSharedTableData(string collectionName)
        {
            foreach (var table in TableCatalog.Tables<LocalizationTable>())
            {
                if (table.SharedData != null && table.SharedData.TableCollectionName == collectionName)
                {
                    return table.SharedData;
                }
            }

            var shared = ScriptableObject.CreateInstance<SharedTableData>();
            shared.name = collectionName + " Shared Data";
            shared.TableCollectionName = collectionName;
            return shared;
        }

        /// <summary>The collection's string table for the locale, created (with the locale) and registered when missing.</summary>
        public static StringTable GetOrCreateStringTable(string collectionName, string localeCode)
        {
            var locale = AddLocale(localeCode);
            var database = LocalizationSettings.StringDatabase;
            var table = database.GetTable(collectionName, locale);
            if (table != null)
            {
                return table;
            }

            table = ScriptableObject.CreateInstance<StringTable>();
            table.name = $"{collectionName}_{localeCode}";
            table.SharedData = GetOrCreateSharedTableData(collectionName);
            table.LocaleIdentifier = locale.Identifier;
            TableCatalog.Register(table);
            return table;
        }

        /// <summary>Adds (or sets) an entry of the collection's string table for the locale.</summary>
        public static StringTableEntry AddString(string collectionName, string localeCode, string key, string value, bool isSmart = true)
        {
            var entry = GetOrCreateStringTable(collectionName, localeCode).AddEntry(key, value);
            entry.IsSmart = isSmart;
            return entry;
        }

        /// <summary>Adds an entry of the collection's asset table for the locale, holding the asset itself.</summary>
        public static AssetTableEntry AddAsset<T>(string collectionName, string localeCode, string key, T asset) where T : Object
        {
            var locale = AddLocale(localeCode);
            var database = LocalizationSettings.AssetDatabase;
            var table = database.GetTable(collectionName, locale);
            if (table == null)
            {
                table = ScriptableObject.CreateInstance<AssetTable>();
                table.name = $"{collectionName}_{localeCode}";
                table.SharedData = GetOrCreateSharedTableData(collectionName);
                table.LocaleIdentifier = locale.Identifier;
                TableCatalog.Register(table);
            }

            var entry = table.AddEntry(key, string.Empty);
            entry.SetAssetOverride(asset);
            return entry;
        }

        /// <summary>Makes an existing string or asset table findable by the databases.</summary>
        public static void RegisterTable(LocalizationTable table) => TableCatalog.Register(table);

        /// <summary>Makes a table unfindable again.</summary>
        public static bool UnregisterTable(LocalizationTable table) => TableCatalog.Unregister(table);

        /// <summary>Forgets the active settings, the default formatter and any open variable batch.</summary>
        public static void Reset()
        {
            LocalizationSettings.Instance = null;
            TableCatalog.Clear();
            Smart.Default = null;
            PersistentVariablesSource.ResetState();
        }
    }
}
