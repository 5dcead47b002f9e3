/*
 * Component form of UIControllerItem for keywords, used as the pooled item of
 * KeywordListController and KeywordOverridePopup.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{
    [AddComponentMenu("Rentetor/ContextualizedText/KeywordControllerItem")]
    public class KeywordControllerItem: UIControllerItem<ContextualizableKeyword, KeywordReference, KeywordUiElement, KeywordUI>
    {
    }
}
