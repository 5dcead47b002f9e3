/*
 * Resolves a three-part smart-string path such as {loc.UI.Title} into the localized text of one
 * table entry. The first selector must be one of the configured _selectors names, and it makes
 * this source the current value. The second selector picks a table, either through _tableOverrides
 * or by its own text. The third picks the entry in that table. The LocalizedString built for each
 * table and entry pair is kept in a lazily created cache for reuse, and it is added to the format
 * cache's variable triggers when that cache exists.
 */
using System.Collections.Generic;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.Tables;
using HSerializationHelper = Rentetor.Tools.Generic.SHSerializationHelper;

namespace Rentetor.Tools.Localization
{
    [System.Serializable]
    public class LocalizationKeySource : ISource
    {
        [UnityEngine.SerializeField] private List<string> _selectors;
        [UnityEngine.SerializeField] private Generic.SerializedDictionary<string, string> _tableOverrides;

        /// <summary>
        /// Keyed by table and entry pair. It is created on first use through Cache, so an instance
        /// without a cache still works.
        /// </summary>
        private Dictionary<KeyValuePair<TableReference, TableEntryReference>, LocalizedString> _cache;
        private Dictionary<KeyValuePair<TableReference, TableEntryReference>, LocalizedString> Cache => _cache ??= new();
        

        
        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            string text = selectorInfo.SelectorText;

            // Index 0: for "{loc.UI.Title}" with "loc" in _selectors, the result becomes this
            // source, which sends the next selector into the branch below.
            if (selectorInfo.SelectorIndex == 0)
            {
                if (_selectors.SafeContains(selectorInfo.SelectorText)
                    == false) return false;
                
                selectorInfo.Result = this;
                return true;
            }

            // Second selector: "UI" is looked up in _tableOverrides, and with no override the text
            // itself is the table name. A table reference of type Empty fails the selector.
            if (selectorInfo.CurrentValue is LocalizationKeySource)
            {
                if (_tableOverrides.TryGetValue(text, out string name) == false)
                {
                    name = text;
                }
                TableReference tableReference = name;
                
                selectorInfo.Result = tableReference;
                return tableReference.ReferenceType != TableReference.Type.Empty;
            }
            

            // Third selector: "Title" becomes an entry of the table chosen by the previous
            // selector.
            if (selectorInfo.CurrentValue is TableReference currentTable)
            {
                var tableEntryReference = (TableEntryReference)text;
                var key = new KeyValuePair<TableReference, TableEntryReference>(currentTable, tableEntryReference);
                
                Dictionary<KeyValuePair<TableReference, TableEntryReference>, LocalizedString> cache = Cache;
                if (cache.TryGetValue(key, out LocalizedString localizedString) == false)
                {
                    cache[key] = localizedString = new LocalizedString(currentTable, tableEntryReference);
                }
                
                // The null-conditional chain lets a format without a cache or trigger list still
                // resolve the value.
                selectorInfo.FormatDetails?.FormatCache?.VariableTriggers?.Add(localizedString);
                        
                // KEEP: Content might become stale if it is updated later, we could fix this by using an event or by getting the content from the event argument.
                // Either option would require an extra allocation or two so we go with this one unless it causes issues.
                selectorInfo.Result = localizedString.GetSourceValue(selectorInfo);

                return true;
            }

            return false;
        }
    }
}
