/*
 * Keyword UI element that hands the shown keyword to a LinkTrigger as its link each time the
 * element is set up.
 */
using Rentetor.Tools.GUI.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ContextualizedText
{
    internal class KeywordLinkSetterView : KeywordUiElement
    {
        [SerializeField]
        private LinkTrigger _link;

        protected override void SetUp(ContextualizableKeyword instance)
        {
            _link.SafeSetLink(instance);
        }
    }
}
