/*
 * Smart-format extension named upper or up that writes the value's text in current-culture upper
 * case; null or empty text is declined so other formatters can try it.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class UpperStringFormatter : FormatterBase
    {
        public UpperStringFormatter()
        {
            Names = DefaultNames;
        }

        public override string[] DefaultNames => new[] { "upper", "up" };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            var str = formattingInfo.CurrentValue?.ToString();
            if (str.IsNullOrEmpty()) return false;

            formattingInfo.Write(str.ToUpper());
            return true;
        }
    }
}
