/*
 * Shared-entry metadata that redirects any LocalizedString to one stored string, built empty or
 * from a table and entry reference; TryOverride ignores the source and always succeeds.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Tables;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    [Metadata(AllowedTypes = MetadataType.SharedStringTableEntry, AllowMultiple = true)]
    public class HardOverrideEntry : AOverrideEntry
    {
        [SerializeField] private LocalizedString _localizedString;
        
        internal LocalizedString LocalizedString => _localizedString;

        public HardOverrideEntry()
        {
            _localizedString = new LocalizedString();
        }

        public HardOverrideEntry(TableReference tableReference, TableEntryReference entryReference)
        {
            _localizedString = new LocalizedString(tableReference, entryReference);
        }

        protected override bool TryOverride(LocalizedString source, out LocalizedString output)
        {
            // Hands out the stored instance itself, so changes callers make to it, such as locale
            // or arguments, stay on this entry.
            output = _localizedString;
            return true;
        }
    }
}
