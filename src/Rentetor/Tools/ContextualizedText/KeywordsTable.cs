/*
 * Asset holding the list of keywords and answering lookups by unique id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{ 
    [CreateAssetMenu(fileName = "KeywordsTable", menuName = ContextualizableKeyword.MenuItem + nameof(KeywordsTable))]
    public class KeywordsTable : RentetorScriptableObject
    {
        [SerializeField]
        private List<ContextualizableKeyword> _keywords;
        [SerializeField]
        private List<KeywordAsset> _assets;
        
        /// <summary>
        /// Ids are matched with an invariant-culture comparison, so case must match; callers such
        /// as KeywordLinkResolver treat a null result as no match.
        /// </summary>
        public ContextualizableKeyword Get(string uniqueId)
        {
            _keywords.TryGetMatchUniqueId(uniqueId, out var entry, StringComparison.InvariantCulture);
            return entry;
        }

        public List<string> GetKeys()
        {
            // Keeps the list order and any duplicate ids.
            return _keywords.ConvertAll(k => k.UniqueId);
        }
    }
}
