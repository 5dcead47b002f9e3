/*
 * Keyword selection UI that falls back to a default keyword asset when nothing else is supplied,
 * wrapping that asset in a cached ContextualizableKeyword.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{
    [AddComponentMenu("Rentetor/"+nameof(ContextualizedText)+"/"+nameof(KeywordUI))]
    public class KeywordUI : SelectableUI<ContextualizableKeyword, KeywordReference, KeywordUiElement>
    {
        [SerializeField] KeywordAsset _default;

        ContextualizableKeyword _defaultContext;

        /// <summary>
        /// Returns null when the asset is missing or its id is empty. The wrapper is rebuilt only
        /// when the cached one is missing or its UniqueId differs from the asset's, so repeated
        /// reads return the same object.
        /// </summary>
        ContextualizableKeyword DefaultContext
        {
            get
            {
                string keyId = _default.Safe()?.UniqueId;

                if (keyId.IsNullOrEmpty())
                    return null;

                if (_defaultContext == null || _defaultContext.UniqueId != keyId)
                    _defaultContext = new ContextualizableKeyword(_default?.UniqueId, _default.DisplayName, null);

                return _defaultContext;
            }
        }

        protected override ContextualizableKeyword OverrideInstance(ContextualizableKeyword instance)
        {
            // The base override runs first; the default context is used only when it yields null.
            instance = base.OverrideInstance(instance);
            return instance ?? DefaultContext;
        }
    }

    /// <summary>
    /// Base for per-keyword UI pieces; ExecuteAlways makes them run in edit mode as well as play
    /// mode.
    /// </summary>
    [AddComponentMenu("Rentetor/"+nameof(ContextualizedText)+"/"+nameof(KeywordUiElement))]
    [ExecuteAlways]
    public abstract class KeywordUiElement : SelectableUiElement<ContextualizableKeyword>
    {
    }
}
