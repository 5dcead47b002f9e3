/*
 * Stylisable pairs an item with a style name. The formatter, named style or left unnamed,
 * surrounds any IStylisable value with open and close tags built from serialized format strings,
 * by default TextMeshPro style tags.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    public struct Stylisable : IStylisable, IWrapper
    {
        public string StyleName { get; set; }
        public object Item { get; set; }
    }

    [Serializable]
    public class TMPStyleFormatter : FormatterBase, IFormatter
    {
        [SerializeField] private string _open = "<style={0}>";
        [SerializeField] private string _close = "</style>";

        public override string[] DefaultNames => new[] { "style", "" };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            var current = formattingInfo.CurrentValue;
            if (current is not IStylisable stylisable) return false;

            var style = stylisable.StyleName;
            
            Write(formattingInfo, _open, style);
            formattingInfo.Write(stylisable);
            Write(formattingInfo, _close, style);
            return true;
        }
        
        /// <summary>
        /// Each format gets the style name as {0}, so style "Title" with the default _open writes
        /// &lt;style=Title&gt;. An empty format or an empty result writes nothing, so clearing
        /// _close drops the closing tag.
        /// </summary>
        private static void Write(IFormattingInfo formattingInfo, string format, string style)
        {
            if (string.IsNullOrEmpty(format)) return;
            var output = string.Format(format, style);
            if (string.IsNullOrEmpty(output)) return;
            
            formattingInfo.Write(output);
        }
    }
}
