/*
 * Attribute describing how a string member is localized: its key, table, placeholder, locale and
 * two flags. Flags combines IsSmart and CanBeEmpty, so both true gives IsSmart | EmptyIsValid and
 * neither gives None.
 */
namespace Rentetor.Tools.Localization
{
    [System.Serializable] public class StringLocalizerAttribute : System.Attribute
    {
        public string SmartKey { get; set; } = null;
        public string Table { get; set; } = null;
        public string SmartPlaceholder { get; set; } = null;
        public string Locale { get; set; } = null;
        public bool IsSmart { get; set; } = false;
        public bool CanBeEmpty { get; set; } = false;
        public EEntryTagFlags Flags
        {
            get
            {
                EEntryTagFlags flags = EEntryTagFlags.None;
                if (IsSmart) flags |= EEntryTagFlags.IsSmart;
                if (CanBeEmpty) flags |= EEntryTagFlags.EmptyIsValid;
                return flags;
            }
        }
    }
}
