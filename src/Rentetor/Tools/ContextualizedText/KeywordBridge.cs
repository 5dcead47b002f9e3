/*
 * Specializes SelectableUIBride for keywords with KeywordReference, KeywordUiElement and
 * KeywordUI, and lists it in the component menu.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{
    [AddComponentMenu("Rentetor/ContextualizedText/KeywordBridge")]
    internal class KeywordBridge : SelectableUIBride<ContextualizableKeyword, KeywordReference, KeywordUiElement, KeywordUI>
    { }
}
