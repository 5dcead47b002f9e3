/*
 * Localized text tables: each key maps to a LocalizedStringHandler, and each value returned by a
 * lookup gets its key added to the localized string's arguments. The serialized fields and editor
 * helpers describe how entries are filled in the editor, with STextTableEntry pairing an item with
 * extra formatting arguments and EditorFormat turning a format string into text for one item.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.Localization;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using Values;

namespace Rentetor.Tools.Tables
{
    public abstract class TextTable<T> : Generic.ValueTable<T, LocalizedStringHandler>
    {
        /// <summary>
        /// ValueTable runs this for each found value and for the fallback value; a null key or an
        /// empty handler is returned unchanged.
        /// </summary>
        protected override LocalizedStringHandler PostProcessValue(T key, LocalizedStringHandler value)
        {
            value = base.PostProcessValue(key, value);

            if (key is null) return value;

            if (value is null || value.IsEmpty) return value;

            LocalizedString localizedString = value.LocalizedString;
            IList<object> args = localizedString.Arguments;
            // A missing argument list is created and assigned to the string before the key is
            // added.
            args ??= localizedString.Arguments = new List<object>();
            args.AddNotNullNoDuplicate(key);

            return value;
        }

        [SerializeField] private TableReference _table;
        [SerializeField] private TableEntryReference.Type _referenceType = TableEntryReference.Type.Id;
        [SerializeField] private bool _tryReuseSameKeys = false;

        [SerializeField] private string _keyFormat = "{Entry.EditorName:id:}/DisplayName";
        [SerializeField] private bool _createKeyForNewEntryOnly = true;

        [SerializeField] private bool _renameKey = false;


        [SerializeField] private LocaleIdentifier _placeholderLocale;
        [SerializeField] private string _placeholderFormat = "{Entry.EditorName}";

        protected TextTable() { }

        protected struct STextTableEntry
        {
            public T Value;
            public IDictionary<string, object> Args;
            public STextTableEntry(T value, IDictionary<string, object> args)
            {
                Value = value;
                Args = args;
            }
            public STextTableEntry(T value) : this(value, null) { }
            /// <summary>
            /// The implicit conversions let EditorEntriesToFill yield plain T items, as
            /// ListValueTextTable does.
            /// </summary>
            public static implicit operator STextTableEntry(T value) => new STextTableEntry(value);
            public static implicit operator T(STextTableEntry entry) => entry.Value;
            public override string ToString() => Value.GetName();
        }
        private System.Collections.IEnumerable GetTables()
        {
            yield break;
        }
        /// <summary>
        /// Returning null, the default, makes ShowFillEntriesTools false.
        /// </summary>
        protected virtual IEnumerable<STextTableEntry> EditorEntriesToFill() => null;
        protected virtual void EditorFillEntrySmartArgs(STextTableEntry item, IDictionary<string, object> args)
        {
            // The item is reachable in format strings as Entry, Item, or by its type name, so for
            // T = string also as String.
            args["Entry"] = args["Item"] = item.Value;
            args[typeof(T).Name] = item.Value;
        }

        private bool ShowFillEntriesTools() => EditorEntriesToFill() is not null;

        protected PoolableDictionary<string, object> EditorPoolArgs(STextTableEntry item, out Dictionary<string, object> args)
        {
            // Returned so the caller can dispose it, as EditorFormat does with using, once the
            // item's arguments are filled in.
            PoolableDictionary<string, object> result = PoolableDictionary<string, object>.Pool(item.Args, out args);
            EditorFillEntrySmartArgs(item, args);
            return result;
        }
        protected string EditorFormat(STextTableEntry item, string format)
        {
            // A null item yields null without formatting.
            if (item.Value == null) return null;

            using (EditorPoolArgs(item, out Dictionary<string, object> args)) return format.LFormatSmart(args);
        }
    }

    [CreateAssetMenu(menuName = "Rentetor/Tables/" + nameof(IdTextTable), fileName = nameof(IdTextTable))]
    public class IdTextTable : TextTable<string>
    {

    }
}
