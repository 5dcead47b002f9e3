/*
 * Override metadata that redirects a string to another entry of the same table, chosen by the
 * current value of one of its variables. The smart key names that variable. Its value, or the
 * LocalizationId of a wrapped ILocalizationId, is formatted with the key format, base key and
 * source entry key into an entry key. GetFromCache then turns that key into a LocalizedString,
 * caching hits and misses per key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;
using Object = UnityEngine.Object;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    [Metadata(AllowedTypes = MetadataType.SharedStringTableEntry, AllowMultiple = true)]
    public class VariableValueOverrideEntry : AOverrideEntry, ISerializationCallbackReceiver
    {
        [SerializeField] private LazyLoadReference<LocalizeVariableDescription> _description;
        [SerializeField] private string _smartKey;
        [SerializeField] private string _keyFormat;
        [SerializeField] private string _baseLocKey;
        
        /// <summary>
        /// Held only in memory, starting empty after load, and never cleared here, so a key cached
        /// as a miss stays a miss.
        /// </summary>
        private Dictionary<string, LocalizedString> _cache;
        private Dictionary<string, LocalizedString> Cache => _cache ??= new Dictionary<string, LocalizedString>();

        public string GetSmartKey() => _smartKey ?? string.Empty;

        public VariableValueOverrideEntry(LocalizeVariableDescription description, string format, string baseLocKey)
        {
            _description.asset = description;
            _smartKey = description.SmartKey;
            _keyFormat = format;
            _baseLocKey = baseLocKey;
        }

        protected override bool TryOverride(LocalizedString source, out LocalizedString output)
        {
            output = source;
            // Strings without a shared entry, or without a local variable named by the smart key,
            // are left alone.
            if (!source.TryGetSharedEntry(out var sharedEntry)) return false;
            
            var smartKey = GetSmartKey();
            if (!source.TryGetValue(smartKey, out var variable)) return false;

            string localizationId;
            if (variable.TryGetWrappedItemOfType(out ILocalizationId lid))
            {
                localizationId = lid.LocalizationId;
            }
            else
            {
                localizationId = variable.ToString();
            }
            // The four values go to LFormatSmart in the order base key, source entry key, smart
            // key, localization id.
            var entryKey = LocalizationUtilities.LFormatSmart(_keyFormat, _baseLocKey, sharedEntry.Key, smartKey, localizationId);

            var tableReference = source.TableReference;
            return GetFromCache(tableReference, entryKey, out output);
        }

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
            // Copies the smart key from the description asset before each save, so a changed
            // SmartKey on the asset is picked up; with no asset, the stored key stays.
            var description = _description.asset.Safe<LocalizeVariableDescription>();
            if (description == null) return;
            _smartKey = description.SmartKey;
        }

        private bool GetFromCache(TableReference tableReference, string entryKey, out LocalizedString pool)
        {
            pool = null;
            
            var cache = Cache;
            // A cached hit returns the same LocalizedString instance each time, so
            // LocalizedStringHandler sees an unchanged target and keeps its subscription; a cached
            // null marks a known miss.
            if (cache.TryGetValue(entryKey, out pool)) return pool != null;

            var tableEntryReference = (TableEntryReference)entryKey;
            if (tableReference.TryGetSharedTable(out var sharedTable) && sharedTable.Contains(entryKey))
            {
                var tableEntry = sharedTable.GetEntry(entryKey);
                // Entries ignored by their tags are treated as missing.
                if (tableEntry != null && !tableEntry.IsIgnoredByTags())
                {
                    pool = new LocalizedString(tableReference, tableEntryReference);
                    cache.Add(entryKey, pool);
                    return true;
                }
            }

            cache.Add(entryKey, null);
            return false;
        }
    }
}
