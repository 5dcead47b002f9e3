/*
 * Maps keyword assets to localized text. KeywordsTextSource resolves a Smart Format selector to a
 * KeywordAsset, first through the base lookup and then through a wrapped ContextualizableKeyword's
 * UniqueId. KeywordsTextTable resolves a string id to its localized string handler.
 */
using System;
using Rentetor.Tools.Localization;
using Rentetor.Tools.Tables;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.ContextualizedText
{
    [Serializable]
    public class KeywordsTextSource : TextTableSource<KeywordAsset, KeywordsTextTable>
    {
        protected override bool TryGetKey(ISelectorInfo selectorInfo, out KeywordAsset item)
        {
            // The wrapped-keyword path is tried only when the base key lookup fails.
            if (base.TryGetKey(selectorInfo, out item))
                return true;
            if (selectorInfo.TryGetWrappedValue(out ContextualizableKeyword keyword) && TryGetItem(keyword.UniqueId, out item))
                return true;

            return false;
        }
    }

    [CreateAssetMenu(fileName = "KeywordsTextTable",
        menuName = "Rentetor/" + nameof(ContextualizedText) + "/" + nameof(KeywordsTextTable))]
    public class KeywordsTextTable : TextTable<KeywordAsset>,
        IValueProvider<string, LocalizedStringHandler>
    {
        public bool TryGetValue(string input, out LocalizedStringHandler output)
        {
            // The match's success flag is not checked; TryGetValue decides the result for whatever
            // asset the match produced.
            IUniqueIdExtension.TryGetMatchUniqueId(Keys, input, out KeywordAsset asset, StringComparison.InvariantCulture);
            return TryGetValue(asset, out output);
        }
    }
}
