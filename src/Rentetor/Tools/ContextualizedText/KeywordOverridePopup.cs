/*
 * Asset that specializes DescriptionOverridePooler for keywords, pooling KeywordControllerItem
 * components, and adds no behaviour of its own.
 */
using Rentetor.Tools.GUI;
using Rentetor.Tools.GUI.Popups;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{
    [CreateAssetMenu(fileName = "KeywordOverridePopup", menuName = ContextualizableKeyword.MenuItem + nameof(KeywordOverridePopup))]
    internal class KeywordOverridePopup : DescriptionOverridePooler<ContextualizableKeyword, KeywordControllerItem>
    {
    }
}
