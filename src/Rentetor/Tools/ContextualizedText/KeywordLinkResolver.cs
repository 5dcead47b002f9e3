/*
 * Resolves a link string to a keyword description by treating the link as a keyword's unique id in
 * the assigned table.
 */
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{
    [CreateAssetMenu(fileName = "KeywordLinkResolver", menuName = ContextualizableKeyword.MenuItem + nameof(KeywordLinkResolver))]
    internal class KeywordLinkResolver : LinkResolverModule
    {
        [SerializeField]
        private SFormat _titleFormat;
        [SerializeField]
        private KeywordsTable _table;
        [SerializeField]
        private Formatter _formatter;

        /// <summary>
        /// Returns false with a null result when the table has no keyword with that id. Both _table
        /// and _formatter must be assigned.
        /// </summary>
        public override  bool TryGetValue(string link, out Description result)
        {
            var keyword = _table.Get(link);
            if (keyword == null)
            {
                result = null;
                return false;
            }

            Description<ContextualizableKeyword> description = new(keyword, keyword.Description);
            // The title, formatted from the keyword with _titleFormat, is added before a separator
            // item, and keyword expansion runs on the finished description.
            description.AddItem(EItemType.Text, _formatter.Format(keyword, _titleFormat));
            description.AddItem(EItemType.Separator, null);
            _formatter.ExpandKeywords(description);
            result = description;
            
            return true;
        }
    }
}
