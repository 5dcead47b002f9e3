/*
 * Shows localized text for a keyword: SetUp looks the keyword's UniqueId up in a keyword text
 * table and pushes the handler it finds into a localized string target.
 */
using Rentetor.Tools.Localization;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{
    [AddComponentMenu("Rentetor/"+nameof(ContextualizedText)+"/"+nameof(KeywordTextView))]
    class KeywordTextView : KeywordUiElement
    {
        [SerializeField] KeywordsTextTable _table;
        [SerializeField] LocalizeStringValueTarget _target;

        /// <summary>
        /// A null instance passes a null id. If the lookup fails, value keeps its default, and that
        /// default is still sent to the target.
        /// </summary>
        protected override void SetUp(ContextualizableKeyword instance)
        {
            _table.TryGetValue(instance?.UniqueId, out var value);
            _target.SafeSetValue(value);
        }
    }
}
