/*
 * Turns contextualizable objects and "[keyword]" tokens in text into rich-text markup. The static
 * methods build opening and closing tags from an SFormat and wrap them around a placeholder that
 * defaults to the display name. The opening part is a style tag when a style is set, followed by a
 * non-breaking link tag carrying the object's UniqueId when linking is on. ExpandKeywords finds
 * tokens with the regex, looks up each name in the keyword table and puts the formatted keyword in
 * place of the token. The static IgnoreFormat flag is shared by every instance and reduces all
 * output to bare text.
 */
using System.Text.RegularExpressions;
using Rentetor.Tools.ContextualizedText;
using UnityEngine;

namespace Rentetor.Tools
{
    [CreateAssetMenu(fileName = "Formatter", menuName = "Rentetor/ContextualizedText/Formatter")]
    public class Formatter : RentetorScriptableObject
    {
        [SerializeField] private SFormat             _keywordFormat;
        [SerializeField] private KeywordsTable       _keywords;
        /// <summary>
        /// Matches a bracketed run of word characters and captures the inside as the named group
        /// "keyword", which ExpandKeywords reads: "[Fire]" gives "Fire", and "[]" gives an empty
        /// name.
        /// </summary>
        [SerializeField] private string              _regexPattern = @"\[(?<keyword>\w*)\]";
        private                  Regex               _regex;
        
        public static bool IgnoreFormat;

        /// <summary>
        /// Built once from the serialized pattern on first use, so a pattern changed after that
        /// point has no effect on this instance.
        /// </summary>
        private Regex Regex
        { get => _regex ??= new Regex(_regexPattern); }
        
        public string Format(IContextualizable contextualizable, SFormat format) => StaticFormat(contextualizable, format);
        public string Format(IContextualizable contextualizable, SFormat format, string placeholder) => StaticFormat(contextualizable, format, placeholder);
        
        public static string StaticFormat(IContextualizable contextualizable, SFormat format, string placeholder)
        {
            if (contextualizable == null) return null;
            // With IgnoreFormat set, the placeholder comes back with no tags at all.
            if (IgnoreFormat) return placeholder;
            // Example: style "kw", link on, UniqueId "fire" and placeholder "Fire" give
            // <style="kw"><nobr><link="fire">Fire</link></nobr></style>. The closing part closes
            // the tags in reverse order, so they nest.
            return StaticFormatBefore(contextualizable, format) + placeholder + StaticFormatAfter(contextualizable, format);
        }

        public static string StaticFormat(IContextualizable contextualizable, SFormat format)
        {
            if (contextualizable == null) return null;
            return StaticFormat(contextualizable, format, contextualizable.DisplayName);
        }

        public static string StaticFormatBefore(IContextualizable contextualizable, SFormat format)
        {
            string output = string.Empty;
            if (contextualizable == null) return output;
            if (IgnoreFormat) return output;
            if (!format.style.IsNullOrEmpty())
                output += $"<style=\"{format.style}\">";
            if (format.link) output += $"<nobr><link=\"{contextualizable.UniqueId}\">";
            return output;
        }

        public static string StaticFormatAfter(IContextualizable contextualizable, SFormat format)
        {
            string output = string.Empty;
            if (contextualizable == null) return output;
            if (IgnoreFormat) return output;
            if (format.link) output += $"</link></nobr>";
            if (!format.style.IsNullOrEmpty())
                output += $"</style>";
            return output;
        }

        public string FormatAndExpand(string text, SFormat format)
        {
            // Keywords are expanded before the IgnoreFormat check, so with the flag set "[Fire]"
            // still becomes the plain display name and only the outer style is dropped.
            string output = ExpandKeywords(text);
            if (IgnoreFormat) return output;
            if (!format.style.IsNullOrEmpty())
                output = $"<style=\"{format.style}\">{output}</style>";
            return output;
        }

        public void ExpandKeywords<T>(Description<T> text) where T : IContextualizable
        {
            string value = text.description;
            value            = ExpandKeywords(value);
            // The expanded text is written back into the passed description, changing it in place.
            text.description = value;
        }

        public string ExpandKeywords(string text)
        {
            if (text.IsNullOrEmpty()) return text;
            MatchCollection matches = Regex.Matches(text);
            if (matches.Count == 0) return text;
            for (int i = 0, count = matches.Count; i < count; i++)
            {
                Match   match        = matches[i];
                Group   keywordGroup = match.Groups["keyword"];
                for (int j = 0, c = matches[i].Captures.Count; j < c; j++)
                {
                    Capture capture      = match.Captures[j];
                    string  keywordName  = keywordGroup.Captures[j].Value;
                    // A name that is not in the table leaves its token in the text untouched.
                    ContextualizableKeyword keyword = _keywords.Get(keywordName);
                    if (keyword != null)
                    {
                        string formatted = Format(keyword, _keywordFormat);
                        // string.Replace swaps every occurrence of the token, so a keyword
                        // repeated in the text is replaced everywhere at once, and later matches
                        // of the same token find nothing left to replace.
                        text = text.Replace(capture.Value, formatted);
                    }
                }
            }

            return text;
        }

        internal string FormatBefore(IContextualizable contextualizable)
        {
            // Only keywords get markup; any other contextualizable gets empty strings, so the
            // caller writes its text unformatted.
            if (contextualizable is not ContextualizableKeyword) return string.Empty;
            return StaticFormatBefore(contextualizable, _keywordFormat);
        }

        internal string FormatAfter(IContextualizable contextualizable)
        {
            if (contextualizable is not ContextualizableKeyword) return string.Empty;
            return StaticFormatAfter(contextualizable, _keywordFormat);
        }

        internal bool TryGetFormat(IContextualizable contextualizable, out SFormat format)
        {
            // The keyword format is written to the out value even when the result is false.
            format = _keywordFormat;
            return contextualizable is ContextualizableKeyword;
        }

        internal bool TryGetSource(string id, out IContextualizable contextualizable)
        {
            // A missing keyword table gives false rather than throwing.
            contextualizable = _keywords?.Get(id);
            return contextualizable != null;
        }
    }
}
