// Stand-in for UnityEngine.Localization.Tables.StringTable and StringTableEntry (Unity's Localization
// package): a locale's strings; an entry formats its value as a Smart String when tagged smart, with
// String.Format when given arguments, and is returned as is otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Pseudo;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.SmartFormat.Core.Formatting;

namespace UnityEngine.Localization.Tables
{
    public class StringTable : DetailedLocalizationTable<StringTableEntry>
    {
        public override StringTableEntry CreateTableEntry() => new StringTableEntry();
    }

    public class StringTableEntry : TableEntry
    {
        public string Value
        {
            get => Data.Localized;
            set => Data.Localized = value;
        }

        /// <summary>Smart entries are formatted by the string database's SmartFormatter.</summary>
        public bool IsSmart
        {
            get => HasTagMetadata<SmartFormatTag>();
            set
            {
                if (value)
                {
                    if (!IsSmart)
                    {
                        AddTagMetadata<SmartFormatTag>();
                    }
                }
                else
                {
                    RemoveTagMetadata<SmartFormatTag>();
                }
            }
        }

        public string GetLocalizedString() => GetLocalizedString(null, null, null);

        public string GetLocalizedString(params object[] args) => GetLocalizedString(null, args, null);

        public string GetLocalizedString(IList<object> args) => GetLocalizedString(null, args, null);

        public string GetLocalizedString(IFormatProvider formatProvider, IList<object> args) => GetLocalizedString(formatProvider, args, null);

        /// <summary>
        /// The value formatted with the arguments; the provider defaults to the table's locale culture.
        /// A pseudo-locale is accepted for the signature only: the stand-in applies no pseudo methods.
        /// </summary>
        public string GetLocalizedString(IFormatProvider formatProvider, IList<object> args, PseudoLocale pseudoLocale)
        {
            var value = Data.Localized;
            if (value == null)
            {
                return null;
            }

            formatProvider ??= Table != null ? Table.LocaleIdentifier.CultureInfo : null;

            if (IsSmart)
            {
                var formatter = LocalizationSettings.HasStringDatabase ? LocalizationSettings.StringDatabase.SmartFormatter : null;
                formatter ??= Smart.Default;

                var cache = FormatCache.Current ?? new FormatCache();
                return formatter.FormatWithCache(ref cache, value, formatProvider, args);
            }

            if (args != null && args.Count > 0)
            {
                return string.Format(formatProvider, value, args.ToArray());
            }

            return value;
        }
    }
}
