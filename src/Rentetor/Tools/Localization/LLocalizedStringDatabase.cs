/*
 * Replaces the Unity string database so entries tagged with EmptyValidTag resolve to their own
 * text or an empty string, while untagged entries keep the base behaviour. GenerateLocalizedString
 * asks HasTag whether the tag applies; HasTag checks the entry's shared metadata, or, when there
 * is no entry, table-level and shared-table metadata that list the entry id.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Pseudo;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.Scripting.APIUpdating;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    [MovedFrom(true, "UnityEngine.Localization.Settings", "Unity.Localization", "LocalizedStringDatabase")]
    public class LLocalizedStringDatabase : LocalizedStringDatabase
    {
        protected override string GenerateLocalizedString(StringTable table, StringTableEntry entry, TableReference tableReference , TableEntryReference tableEntryReference, Locale locale, IList<object> arguments)
        {
            return HasTag<EmptyValidTag>(table, entry, tableReference, tableEntryReference, locale, arguments) ?
                GenerateLocalizedStringOrEmpty(entry, locale, arguments) :
                base.GenerateLocalizedString(table, entry, tableReference, tableEntryReference, locale, arguments);
        }

        private static bool HasTag<T>(StringTable table, StringTableEntry entry, TableReference tableReference, TableEntryReference tableEntryReference, Locale locale, IList<object> arguments) where T : UnityEngine.Localization.Metadata.IMetadata
        {
            if (table.IsNull()) return false;
            // A present entry decides alone; table-level tags are consulted only when no entry
            // exists.
            if (entry != null) return entry.HasSharedMetadata<T>();
            
            // Without an entry, the id comes from the shared table, and an unknown reference means
            // no tag.
            if (!table.SharedData.TryGetIdByReference(tableEntryReference, out var id)) return false;
            
            // Table metadata of type T counts only if ContainsEntry reports this id.
            if (table.TryGetMetadata(out T tag) && tag.ContainsEntry(id))
            {
                return true;
            }

            if (table.SharedData.Metadata.TryGetMetadata(out tag) && tag.ContainsEntry(id))
            {
                return true;
            }

            return false;
        }

        private static string GenerateLocalizedStringOrEmpty(StringTableEntry entry, Locale locale, IList<object> arguments)
        {
            // A null entry, or a null result from it, yields string.Empty.
            return entry?.GetLocalizedString(locale?.Formatter, arguments, locale as PseudoLocale) ?? string.Empty;
        }
    }
}
