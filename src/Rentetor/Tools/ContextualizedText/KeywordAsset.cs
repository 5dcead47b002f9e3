/*
 * An asset that points at one keyword in a KeywordsTable by its unique id, so that keyword can be
 * referenced as an asset.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.Localization.SmartFormat.Extensions;

namespace Rentetor.Tools.ContextualizedText
{ 
    [CreateAssetMenu(fileName = "KeywordsTable", menuName = ContextualizableKeyword.MenuItem + nameof(KeywordAsset))]
    public class KeywordAsset : RentetorScriptableObject, IContextualizable
    {
        [SerializeField]
        private KeywordsTable _table;
        [SerializeField]
        private string _uniqueId;
        
        public string UniqueId => _uniqueId;
        /// <summary>
        /// The keyword is looked up on each read, so this is null when no table is set or the id
        /// has no entry.
        /// </summary>
        public string DisplayName => _table?.Get(_uniqueId)?.DisplayName;
        [NonSerialized]
        private ContextualizableKeyword Context;
        private void SetContext()
        {
            Context = _table?.Get(_uniqueId);
        }
        /// <summary>
        /// Only the id is copied, and a null contextualizable leaves the id null.
        /// </summary>
        internal void Setup(KeywordsTable table, IContextualizable contextualizable)
        {
            _table = table;
            _uniqueId = contextualizable?.UniqueId;
        }
    }
}
