/*
 * Plugs the Formatter into Unity Localization's SmartFormat as both a source and a formatter. As a
 * source it resolves a selector name to the keyword with that id. As a formatter it writes any
 * contextualizable value wrapped in the Formatter's opening and closing keyword markup, so a
 * placeholder naming a keyword renders as styled, linked text.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Output;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.SmartFormat.Core.Settings;

namespace Rentetor.Tools
{
    [Serializable]
    public class FormatterSource : FormatterBase, ISource
    {
        [SerializeField] private Formatter _formatter;
        
        /// <summary>
        /// An empty name lets SmartFormat try this formatter on placeholders that name no
        /// formatter.
        /// </summary>
        public override string[] DefaultNames => new[] { String.Empty };
        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            string selector = selectorInfo.SelectorText;
            if (_formatter.TryGetSource(selector, out IContextualizable contextualizable))
            {
                selectorInfo.Result = contextualizable;
                return true;
            }

            return false;
        }

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            // Returning false lets SmartFormat hand the value to other formatters.
            if (formattingInfo.CurrentValue is not IContextualizable contextualizable)
            {
                return false;
            }
            Placeholder placeholder = formattingInfo.Placeholder;
            Format format = formattingInfo.Format;

            var before = _formatter.FormatBefore(contextualizable);
            formattingInfo.Write(before);
            
            // A nested format, as in "{fire:{DisplayName}}", is rendered against the object
            // between the tags; otherwise the display name is written.
            if (format != null && placeholder != null)
            {
                formattingInfo.Write(format, contextualizable);
            }
            else
            {
                formattingInfo.Write(contextualizable.DisplayName);
            }
            
            var after = _formatter.FormatAfter(contextualizable);
            formattingInfo.Write(after);
            
            return true;
        }
    }
}
