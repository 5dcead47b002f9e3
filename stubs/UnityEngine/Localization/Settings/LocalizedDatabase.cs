// Stand-in for UnityEngine.Localization.Settings.LocalizedDatabase<TTable, TEntry>, LocalizedStringDatabase
// and LocalizedAssetDatabase (Unity's Localization package): find a collection's table for a locale and
// an entry in it (with fallback to the project locale), and turn string entries into text. Unity loads
// tables through Addressables; here tables are registered in the database (StandIn.LocalizationSetup does
// it) in a catalog shared by every database instance, and every operation completes at once.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Settings
{
    /// <summary>
    /// Stand-in only: the tables the databases can find, standing for the Addressables catalog Unity
    /// loads them from (so replacing a database keeps them). StandIn.LocalizationSetup fills it.
    /// </summary>
    internal static class TableCatalog
    {
        private static readonly List<LocalizationTable> _tables = new List<LocalizationTable>();

        /// <summary>Adds the table, replacing one of the same type, shared data and locale.</summary>
        public static void Register(LocalizationTable table)
        {
            if (table == null)
            {
                return;
            }

            _tables.RemoveAll(registered => registered == null
                || (registered.GetType() == table.GetType() && registered.SharedData == table.SharedData && registered.LocaleIdentifier == table.LocaleIdentifier));
            _tables.Add(table);
        }

        public static bool Unregister(LocalizationTable table) => _tables.Remove(table);

        public static IEnumerable<TTable> Tables<TTable>() where TTable : LocalizationTable
        {
            foreach (var table in _tables.ToArray())
            {
                if (table != null && table is TTable typed)
                {
                    yield return typed;
                }
            }
        }

        public static void Clear() => _tables.Clear();
    }

    [Serializable]
    public abstract class LocalizedDatabase<TTable, TEntry>
        where TTable : DetailedLocalizationTable<TEntry>
        where TEntry : TableEntry
    {
        public struct TableEntryResult
        {
            public TableEntryResult(TEntry entry, TTable table)
            {
                Entry = entry;
                Table = table;
            }

            public TEntry Entry { get; }

            public TTable Table { get; }
        }

        [SerializeField] private TableReference _defaultTableReference;
        [SerializeField] private bool _useFallback;

        /// <summary>The table used when a reference names none.</summary>
        public virtual TableReference DefaultTable
        {
            get => _defaultTableReference;
            set => _defaultTableReference = value;
        }

        /// <summary>Whether FallbackBehavior.UseProjectSettings looks in the project locale.</summary>
        public bool UseFallback
        {
            get => _useFallback;
            set => _useFallback = value;
        }

        /// <summary>The collection's table for the locale (the selected locale by default), or null.</summary>
        public TTable GetTable(TableReference tableReference, Locale locale = null)
        {
            if (tableReference.ReferenceType == TableReference.Type.Empty)
            {
                tableReference = DefaultTable;
            }

            if (tableReference.ReferenceType == TableReference.Type.Empty)
            {
                throw new ArgumentException("The table reference is empty and no default table is set.", nameof(tableReference));
            }

            locale ??= LocalizationSettings.SelectedLocale;
            if (locale == null)
            {
                return null;
            }

            foreach (var table in TableCatalog.Tables<TTable>())
            {
                if (table.LocaleIdentifier == locale.Identifier && table.Matches(tableReference))
                {
                    return table;
                }
            }

            return null;
        }

        public AsyncOperationHandle<TTable> GetTableAsync(TableReference tableReference, Locale locale = null)
        {
            return LocalizationSettings.Completed(GetTable(tableReference, locale));
        }

        /// <summary>Every registered table of the locale (the selected locale by default).</summary>
        public AsyncOperationHandle<IList<TTable>> GetAllTables(Locale locale = null)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            IList<TTable> tables = new List<TTable>();
            foreach (var table in TableCatalog.Tables<TTable>())
            {
                if (locale != null && table.LocaleIdentifier == locale.Identifier)
                {
                    tables.Add(table);
                }
            }

            return LocalizationSettings.Completed(tables);
        }

        /// <summary>
        /// The entry and its table for the locale; with fallback, an entry missing (or empty) there is
        /// looked for in the project locale. Entry is null when none is found.
        /// </summary>
        public virtual TableEntryResult GetTableEntry(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            var table = GetTable(tableReference, locale);
            var entry = table != null ? table.GetEntryFromReference(tableEntryReference) : null;

            bool useFallback = fallbackBehavior == FallbackBehavior.UseFallback
                || (fallbackBehavior == FallbackBehavior.UseProjectSettings && UseFallback);
            if (useFallback && (entry == null || string.IsNullOrEmpty(entry.LocalizedValue)))
            {
                var projectLocale = LocalizationSettings.ProjectLocale;
                if (projectLocale != null && projectLocale != locale)
                {
                    var fallbackTable = GetTable(tableReference, projectLocale);
                    var fallbackEntry = fallbackTable != null ? fallbackTable.GetEntryFromReference(tableEntryReference) : null;
                    if (fallbackEntry != null)
                    {
                        return new TableEntryResult(fallbackEntry, fallbackTable);
                    }
                }
            }

            return new TableEntryResult(entry, table);
        }

        public AsyncOperationHandle<TableEntryResult> GetTableEntryAsync(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            return LocalizationSettings.Completed(GetTableEntry(tableReference, tableEntryReference, locale, fallbackBehavior));
        }
    }

    [Serializable]
    public class LocalizedStringDatabase : LocalizedDatabase<StringTable, StringTableEntry>
    {
        private const string DefaultNoTranslationMessage = "No translation found for '{key}' in {table.TableCollectionName}";

        [SerializeField] private MissingTranslationBehavior _missingTranslationState = MissingTranslationBehavior.ShowMissingTranslationMessage | MissingTranslationBehavior.PrintWarning;
        [SerializeField] private string _noTranslationFoundMessage = DefaultNoTranslationMessage;
        [SerializeField] private SmartFormatter _smartFormat = Smart.CreateDefaultSmartFormat();

        /// <summary>Formats smart entries; the project's sources and formatters are added to its lists.</summary>
        public SmartFormatter SmartFormatter
        {
            get => _smartFormat;
            set => _smartFormat = value;
        }

        public MissingTranslationBehavior MissingTranslationState
        {
            get => _missingTranslationState;
            set => _missingTranslationState = value;
        }

        /// <summary>A Smart String with {key}, {table} and {locale}, used when no translation is found.</summary>
        public string NoTranslationFoundMessage
        {
            get => _noTranslationFoundMessage;
            set => _noTranslationFoundMessage = value;
        }

        public string GetLocalizedString(TableEntryReference tableEntryReference, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            return GetLocalizedString(DefaultTable, tableEntryReference, null, locale, fallbackBehavior);
        }

        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            return GetLocalizedString(tableReference, tableEntryReference, null, locale, fallbackBehavior);
        }

        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, IList<object> arguments, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            return GetLocalizedString(tableReference, tableEntryReference, arguments, locale, fallbackBehavior, null);
        }

        public AsyncOperationHandle<string> GetLocalizedStringAsync(TableReference tableReference, TableEntryReference tableEntryReference, IList<object> arguments = null, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            return LocalizationSettings.Completed(GetLocalizedString(tableReference, tableEntryReference, arguments, locale, fallbackBehavior));
        }

        /// <summary>Generates the text with a format cache that collects the variables it reads (used by LocalizedString).</summary>
        internal string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, IList<object> arguments, Locale locale, FallbackBehavior fallbackBehavior, FormatCache formatCache)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            var result = GetTableEntry(tableReference, tableEntryReference, locale, fallbackBehavior);

            var previous = FormatCache.Current;
            FormatCache.Current = formatCache;
            try
            {
                if (formatCache != null)
                {
                    formatCache.Table = result.Table;
                }

                return GenerateLocalizedString(result.Table, result.Entry, tableReference, tableEntryReference, locale, arguments);
            }
            finally
            {
                FormatCache.Current = previous;
            }
        }

        /// <summary>
        /// The entry formatted with the arguments and the locale's formatter; a missing or empty entry
        /// gives the no-translation message (and a warning) as MissingTranslationState says.
        /// </summary>
        protected virtual string GenerateLocalizedString(StringTable table, StringTableEntry entry, TableReference tableReference, TableEntryReference tableEntryReference, Locale locale, IList<object> arguments)
        {
            if (entry != null && !string.IsNullOrEmpty(entry.Value))
            {
                return entry.GetLocalizedString(locale?.Formatter, arguments, locale as Pseudo.PseudoLocale);
            }

            return ProduceMissingTranslationMessage(table, tableReference, tableEntryReference, locale);
        }

        private string ProduceMissingTranslationMessage(StringTable table, TableReference tableReference, TableEntryReference tableEntryReference, Locale locale)
        {
            var state = MissingTranslationState;
            if (state == 0)
            {
                return string.Empty;
            }

            var key = tableEntryReference.ResolveKeyName(table != null ? table.SharedData : null);
            var message = Smart.Default.Format(NoTranslationFoundMessage ?? DefaultNoTranslationMessage, new Dictionary<string, object>
            {
                ["key"] = key,
                ["keyId"] = tableEntryReference.KeyId,
                ["table"] = table != null ? (object)table : new MissingTable(tableReference),
                ["locale"] = locale
            });

            if ((state & MissingTranslationBehavior.PrintWarning) != 0)
            {
                Debug.LogWarning(message);
            }

            return (state & MissingTranslationBehavior.ShowMissingTranslationMessage) != 0 ? message : string.Empty;
        }

        // Stands for a table that could not be found, in the no-translation message.
        private sealed class MissingTable
        {
            public MissingTable(TableReference reference)
            {
                TableCollectionName = reference.ReferenceType == TableReference.Type.Guid ? reference.TableCollectionNameGuid.ToString() : reference.TableCollectionName;
            }

            public string TableCollectionName { get; }

            public override string ToString() => TableCollectionName;
        }
    }

    [Serializable]
    public class LocalizedAssetDatabase : LocalizedDatabase<AssetTable, AssetTableEntry>
    {
        /// <summary>The entry's asset for the locale (the selected locale by default), or null.</summary>
        public TObject GetLocalizedAsset<TObject>(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings) where TObject : Object
        {
            var result = GetTableEntry(tableReference, tableEntryReference, locale, fallbackBehavior);
            return result.Entry != null ? result.Entry.GetAsset<TObject>() : null;
        }

        public AsyncOperationHandle<TObject> GetLocalizedAssetAsync<TObject>(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings) where TObject : Object
        {
            return LocalizationSettings.Completed(GetLocalizedAsset<TObject>(tableReference, tableEntryReference, locale, fallbackBehavior));
        }
    }
}
