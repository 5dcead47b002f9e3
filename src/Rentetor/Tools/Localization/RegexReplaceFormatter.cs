/*
 * A "regex" formatter that applies regex replacements to the current value's text and then writes
 * the result as a format. The formatter options hold the patterns and the format holds the
 * replacements, matched by position.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class RegexReplaceFormatter : FormatterBase
    {
        [SerializeField] private string _splitPattern = "||";
        [SerializeField] private char _splitReplace = '|';
        [SerializeField] private RegexOptions _options;
        [SerializeField] private StringSplitOptions _splitPatternOption;
        [SerializeField] private float _timeout;

        public RegexReplaceFormatter()
        {
            Names = DefaultNames;
        }
        
        public override string[] DefaultNames => new[] { "regex" };

        public override bool TryEvaluateFormat(IFormattingInfo formattingInfo)
        {
            if (string.Equals(formattingInfo.FormatterOptions, "")) return false;
            
            // Patterns are split on _splitPattern, which is "||" by default. For example, the
            // options a||b give two patterns, a and b.
            var patterns = formattingInfo.FormatterOptions.Split(_splitPattern, _splitPatternOption);
            // The format is split on _splitReplace into at most as many parts as there are
            // patterns.
            var replaces = formattingInfo.Format.Split(_splitReplace, patterns.Length);

            if (ArrayExtensions.IsNullOrEmpty(patterns) || replaces.IsNullOrEmpty()) return false;

            string value = formattingInfo.CurrentValue?.ToString();
            // _timeout is in seconds and bounds each regex call.
            var timeout = _timeout.SecondsToTimeSpan();
            
            if(value.IsNullOrEmpty()) return false;

            for (int i = 0; i < patterns.Length; i++)
            {
                string pattern = patterns[i];
                if(pattern.IsNullOrEmpty()) continue;

                // Patterns run in order on the text left by the earlier ones. Replacement i is the
                // raw text of the i-th format part, so it can use Regex.Replace group references
                // such as $1.
                if (Regex.IsMatch(value, pattern, _options, timeout))
                {
                    string replace = replaces.SafeGet(i).RawText;
                    value = Regex.Replace(value, pattern, replace, _options, timeout);
                }
            }

            // The result goes through WriteParse, which turns it into a format item and writes it
            // against the current value rather than as plain text.
            formattingInfo.WriteParse(value);
            return true;
        }
    }
}
