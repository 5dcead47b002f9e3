/*
 * A formatter named "lower" or "low" that writes the current value's text in lower case, using the
 * current culture's rules. Null or empty values are declined, so another formatter can handle
 * them.
 */
using System;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class LowerStringFormatter : FormatterBase
    {
        public LowerStringFormatter()
        {
            Names = DefaultNames;
        }
        
        public override string[] DefaultNames => new[] { "lower", "low" };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            string raw = formattingInfo.CurrentValue?.ToString();
            if (raw.IsNullOrEmpty()) return false;
            
            formattingInfo.Write(raw.ToLower());
            return true;
        }
    }
}
