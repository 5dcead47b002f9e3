/*
 * Keyword UI element that puts the shown keyword into a localized string as a persistent
 * KeywordVariable.
 */
using Rentetor.Tools.Localization;
using UnityEngine;
using UnityEngine.Localization;


namespace Rentetor.Tools.ContextualizedText
{
    internal class KeywordLocalizationVariableView : KeywordUiElement
    {
        [SerializeField]
        private LocalizeStringVariable _variable = null;

        private KeywordVariable _persistentVariable;
        /// <summary>
        /// Cached after the first read. A variable already on the localized string is reused;
        /// otherwise a new one is created.
        /// </summary>
        private KeywordVariable PersistentVariable => _persistentVariable ??= _variable.SafeGetVariable<KeywordVariable>() ?? new KeywordVariable();

        protected override void SetUp(ContextualizableKeyword keyword)
        {
            var variable = PersistentVariable;
            variable.Value = keyword;
            _variable.SafeSetPersistentVariable(variable);
        }

        private void OnValueChanged()
        {
            SetUp(Current);
        }
    }
}
