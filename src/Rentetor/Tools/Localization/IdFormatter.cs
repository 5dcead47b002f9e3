/*
 * A Smart Format formatter named "id" that converts the current value's text with ToIdCase,
 * passing the configured space and break characters. When the formatter options contain the
 * _keepUpper character ('u' by default), keepUpper is passed as true. Null or empty values are
 * declined, so another formatter can try them.
 */
using System;
using Rentetor.Extensions.StringExt;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class IdFormatter : FormatterBase
    {
        [UnityEngine.SerializeField] private char[] _spaceChar = { ' ', '_', '\'' };
        [UnityEngine.SerializeField] private char[] _breakChar = new char[0];
        [UnityEngine.SerializeField] private char _keepUpper = 'u';

        public IdFormatter()
        {
            Names = DefaultNames;
        }
        public override string[] DefaultNames => new[] { "id" };


        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            string raw = formattingInfo.CurrentValue?.ToString();
            if (raw.IsNullOrEmpty()) return false;

            bool keepUpper = formattingInfo.FormatterOptions.Contains(_keepUpper);

            var result = raw.ToIdCase(keepUpper, _spaceChar, _breakChar);
            
            formattingInfo.Write(result);
            return true;
        }
    }
}
