/*
 * A SmartFormat source that, for each selector it evaluates, builds a result with the serialized
 * SFormat from the selector operator and text, optionally prefixed with the current value's link.
 */
using System;
using System.Runtime.CompilerServices;
using Rentetor.Tools.Localization;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Formatting;

namespace Rentetor.Tools
{
    [Serializable]
    public class FallbackSource : ISource
    {
        [SerializeField]
        private SFormat _format;
        
        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            // The first selector of a nested format, one whose FormattingInfo has a parent, is
            // left without a result.
            if (selectorInfo.SelectorIndex == 0 && selectorInfo is FormattingInfo formatingInfo && formatingInfo.Parent != null)
                return false;
            var context = selectorInfo.CurrentValue;
            // The placeholder is wrapped when there is one; otherwise the current value is
            // wrapped.
            var replaceValue = selectorInfo.Placeholder ?? context;
            var text = selectorInfo.SelectorOperator + selectorInfo.SelectorText;
            // The link is prepended only when linking is enabled and the value wraps an ILinkable.
            if (_format.link && context.TryGetWrappedItemOfType<ILinkable>(out var linkable))
            {
                text = linkable.Link + text;
            }
            selectorInfo.Result = _format.WrappValue(replaceValue, text);
            return false;
        }
    }
}
