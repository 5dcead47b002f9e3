/*
 * Smart-format extension named title or t that writes the value's text in title case under the
 * current culture, so "hELLO wORLD" becomes "Hello World"; null or empty text is declined.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class TitleStringFormatter : FormatterBase
    {
        [SerializeField] private bool _forceLower;

        public TitleStringFormatter()
        {
            Names = DefaultNames;
        }

        public override string[] DefaultNames => new[] { "title", "t" };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            var str = formattingInfo.CurrentValue?.ToString();
            if (str.IsNullOrEmpty()) return false;

            // Lowercasing first matters because ToTitleCase keeps all-uppercase words unchanged.
            var output = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.ToLower());
            formattingInfo.Write(output);
            return true;
        }
    }
}
