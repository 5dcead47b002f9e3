/*
 * Linkable pairs an item with a link id. The formatter, named link or left unnamed, wraps any
 * ILinkable value in TextMeshPro link tags inside nobr, so the linked text stays on one line.
 */
using System;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    public struct Linkable : ILinkable, IWrapper
    {
        public string Link { get; set; }
        public object Item { get; set; }
    }

    [Serializable]
    public class TMPLinkableFormatter : FormatterBase, IFormatter
    {
        /// <summary>
        /// The empty name lets it be tried on unnamed placeholders; anything that is not ILinkable
        /// is declined.
        /// </summary>
        public override string[] DefaultNames => new[] { "link", "" };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            var current = formattingInfo.CurrentValue;
            if (current is not ILinkable linkable) return false;

            var link = linkable.Link;
            
            formattingInfo.Write("<nobr><link=");
            formattingInfo.Write(link);
            formattingInfo.Write(">");
            formattingInfo.Write(current);
            formattingInfo.Write("</link></nobr>");
            return true;
        }
    }
}
