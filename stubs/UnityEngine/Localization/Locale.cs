// Stand-in for UnityEngine.Localization.Locale and LocaleIdentifier (Unity's Localization package): a
// language identified by its code, with its culture as the default format provider, and its metadata.
using System;
using System.Globalization;
using UnityEngine.Localization.Metadata;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>, IComparable<LocaleIdentifier>
    {
        [SerializeField] private string _code;

        public LocaleIdentifier(string code)
        {
            _code = code;
        }

        public LocaleIdentifier(CultureInfo culture)
        {
            _code = culture?.Name;
        }

        public string Code => _code;

        /// <summary>The culture of the code, or null when .NET knows none by that name.</summary>
        public CultureInfo CultureInfo
        {
            get
            {
                if (string.IsNullOrEmpty(_code))
                {
                    return null;
                }

                try
                {
                    return CultureInfo.GetCultureInfo(_code);
                }
                catch (CultureNotFoundException)
                {
                    return null;
                }
            }
        }

        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);

        public static implicit operator LocaleIdentifier(CultureInfo culture) => new LocaleIdentifier(culture);

        public bool Equals(LocaleIdentifier other)
        {
            if (string.IsNullOrEmpty(_code))
            {
                return string.IsNullOrEmpty(other._code);
            }

            return _code == other._code;
        }

        public override bool Equals(object obj) => obj is LocaleIdentifier other && Equals(other);

        public override int GetHashCode() => string.IsNullOrEmpty(_code) ? 0 : _code.GetHashCode();

        public int CompareTo(LocaleIdentifier other) => string.CompareOrdinal(_code, other._code);

        public static bool operator ==(LocaleIdentifier a, LocaleIdentifier b) => a.Equals(b);

        public static bool operator !=(LocaleIdentifier a, LocaleIdentifier b) => !a.Equals(b);

        public override string ToString()
        {
            if (string.IsNullOrEmpty(_code))
            {
                return "undefined";
            }

            var culture = CultureInfo;
            return culture != null ? $"{culture.EnglishName}({_code})" : $"Custom({_code})";
        }
    }

    public class Locale : ScriptableObject, IComparable<Locale>
    {
        [SerializeField] private LocaleIdentifier _identifier;
        [SerializeField] private string _localeName;
        [SerializeField] private ushort _sortOrder = 10000;
        [SerializeField] private MetadataCollection _metadata = new MetadataCollection();
        private IFormatProvider _formatter;

        public LocaleIdentifier Identifier
        {
            get => _identifier;
            set
            {
                _identifier = value;
                _formatter = null;
            }
        }

        public string LocaleName
        {
            get => string.IsNullOrEmpty(_localeName) ? name : _localeName;
            set => _localeName = value;
        }

        public ushort SortOrder
        {
            get => _sortOrder;
            set => _sortOrder = value;
        }

        public MetadataCollection Metadata
        {
            get => _metadata;
            set => _metadata = value;
        }

        /// <summary>Formats values for this locale; defaults to the culture of the identifier.</summary>
        public virtual IFormatProvider Formatter
        {
            get => _formatter ??= Identifier.CultureInfo;
            set => _formatter = value;
        }

        public static Locale CreateLocale(string code) => CreateLocale(new LocaleIdentifier(code));

        public static Locale CreateLocale(CultureInfo cultureInfo) => CreateLocale(new LocaleIdentifier(cultureInfo));

        public static Locale CreateLocale(LocaleIdentifier identifier)
        {
            var locale = CreateInstance<Locale>();
            locale.Identifier = identifier;
            locale.name = identifier.ToString();
            locale._localeName = identifier.CultureInfo?.EnglishName ?? identifier.Code;
            return locale;
        }

        public int CompareTo(Locale other)
        {
            if (other is null)
            {
                return -1;
            }

            var bySortOrder = SortOrder.CompareTo(other.SortOrder);
            return bySortOrder != 0 ? bySortOrder : string.CompareOrdinal(LocaleName, other.LocaleName);
        }

        public override string ToString() => LocaleName;
    }
}
