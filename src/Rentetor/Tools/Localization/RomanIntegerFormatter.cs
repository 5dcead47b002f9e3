/*
 * Smart-format extension named r or roman that writes an int as Roman numerals through
 * TryConvertToRoman; other value types are declined so other formatters can try them.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Scripting.APIUpdating;
using Rentetor.Extensions.StringExt;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    [MovedFrom(false, "Rentetor.Tools", null, "IntToRomanFormatter")]
    public class RomanIntegerFormatter : FormatterBase
    {
        public override string[] DefaultNames => new[] { "r", "roman" };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            int n;
            switch (formattingInfo.CurrentValue)
            {
                case int i:
                    n = i;
                    break;
                default:
                    return false;
            }
            // A failed conversion still returns true, so the placeholder is consumed and writes
            // nothing.
            if (!n.TryConvertToRoman(out var output)) return true;
            formattingInfo.Write(output);
            return true;
        }
    }
}
