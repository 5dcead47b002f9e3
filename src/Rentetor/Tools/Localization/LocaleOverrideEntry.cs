/*
 * Metadata that forces a LocalizedString onto one locale by setting its LocaleOverride, resolving
 * the Locale from a serialized identifier and keeping it until it is missing or no longer matches.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    [Metadata(AllowedTypes = MetadataType.StringTableEntry|MetadataType.SharedStringTableEntry, AllowMultiple = true)]
    public class LocaleOverrideEntry : AOverrideEntry
    {
        [SerializeField] private LocaleIdentifier _localeId;
        private Locale _overrideLocale;

        public LocaleOverrideEntry() {}

        public LocaleOverrideEntry(LocaleIdentifier localeId)
        {
            _localeId = localeId;
        }
        
        protected override bool TryOverride(LocalizedString source, out LocalizedString output)
        {
            if (_overrideLocale.IsNull() || _overrideLocale.Identifier != _localeId)
            {
                _localeId.TryGetLocale(out _overrideLocale);
            }
            
            output = source;
            // The source is changed and returned as is; a repeat call finds the locale already set
            // and returns false, which ends a loop that overrides until failure.
            if (source.LocaleOverride == _overrideLocale)
            {
                return false;
            }
            source.LocaleOverride = _overrideLocale;
            return true;
        }
    }
}
