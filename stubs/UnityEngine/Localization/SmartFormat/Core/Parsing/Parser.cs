// Stand-in for UnityEngine.Localization.SmartFormat.Core.Parsing.Parser and ParsingErrors (Unity's
// Localization package, its SmartFormat fork): parses "{selector.selector,alignment:formatter(options):format}"
// placeholders and the literal text around them into a Format.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Localization.SmartFormat.Core.Settings;

namespace UnityEngine.Localization.SmartFormat.Core.Parsing
{
    /// <summary>Thrown when a format string can't be parsed and the settings ask to throw.</summary>
    public class ParsingErrors : Exception
    {
        public ParsingErrors(string format, IList<string> issues)
            : base($"The format string has {issues.Count} issue(s): {string.Join("; ", issues)}\nIn: {format}")
        {
            Format = format;
            Issues = issues;
        }

        public string Format { get; }

        public IList<string> Issues { get; }
    }

    public class Parser
    {
        public Parser(SmartSettings smartSettings)
        {
            Settings = smartSettings ?? new SmartSettings();
        }

        public SmartSettings Settings { get; }

        /// <summary>
        /// Parses the format. After a placeholder's colon, a name of formatterExtensionNames followed
        /// by optional "(options)" and then ':' or '}' is taken as the formatter name; anything else
        /// starts the nested format. "{{" and "}}" outside placeholders are literal braces.
        /// </summary>
        public Format ParseFormat(string format, IList<string> formatterExtensionNames)
        {
            format ??= string.Empty;
            var settings = Settings;
            var root = new Format();
            root.Init(settings, null, format, 0, format.Length);

            var issues = new List<string>();
            var current = root;
            Placeholder placeholder = null;
            int literalStart = 0;
            int selectorStart = 0;
            int operatorStart = 0;
            int depth = 0;

            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (placeholder == null)
                {
                    if (c == '\\' && settings.ConvertCharacterStringLiterals)
                    {
                        i++;
                        continue;
                    }

                    if (c == '{')
                    {
                        if (current == root && i + 1 < format.Length && format[i + 1] == '{')
                        {
                            AddLiteral(current, literalStart, i + 1);
                            literalStart = ++i + 1;
                            continue;
                        }

                        AddLiteral(current, literalStart, i);
                        placeholder = new Placeholder();
                        placeholder.Init(settings, current, i, ++depth);
                        current.Items.Add(placeholder);
                        current.HasNested = true;
                        selectorStart = operatorStart = i + 1;
                        continue;
                    }

                    if (c == '}')
                    {
                        if (current == root)
                        {
                            if (i + 1 < format.Length && format[i + 1] == '}')
                            {
                                AddLiteral(current, literalStart, i + 1);
                                literalStart = ++i + 1;
                            }
                            else
                            {
                                issues.Add($"unexpected '}}' at {i}");
                            }

                            continue;
                        }

                        // Closes the nested format and the placeholder that holds it.
                        AddLiteral(current, literalStart, i);
                        current.endIndex = i;
                        var owner = (Placeholder)current.Parent;
                        owner.endIndex = i + 1;
                        current = (Format)owner.Parent;
                        depth--;
                        literalStart = i + 1;
                    }

                    continue;
                }

                // Reading the selectors of a placeholder.
                if (c == '.' || c == ',' || c == '[' || c == ']')
                {
                    if (i > selectorStart)
                    {
                        AddSelector(placeholder, selectorStart, i, operatorStart);
                        operatorStart = i;
                    }

                    selectorStart = i + 1;
                    continue;
                }

                if (c == ':' || c == '}')
                {
                    if (i > selectorStart)
                    {
                        AddSelector(placeholder, selectorStart, i, operatorStart);
                    }

                    ApplyAlignment(placeholder);

                    if (c == '}')
                    {
                        placeholder.endIndex = i + 1;
                        placeholder = null;
                        depth--;
                        literalStart = i + 1;
                        continue;
                    }

                    int formatStart = ParseFormatterName(format, i + 1, placeholder, formatterExtensionNames);
                    var nested = new Format();
                    nested.Init(settings, placeholder, format, formatStart, format.Length);
                    placeholder.Format = nested;
                    current = nested;
                    placeholder = null;
                    literalStart = formatStart;
                    i = formatStart - 1;
                    continue;
                }

                if (c == '{')
                {
                    issues.Add($"unexpected '{{' in a placeholder at {i}");
                }
            }

            if (placeholder != null || current != root)
            {
                issues.Add("the format ends inside a placeholder (missing '}')");
            }
            else
            {
                AddLiteral(root, literalStart, format.Length);
            }

            if (issues.Count == 0)
            {
                return root;
            }

            // In this stub, every ParseErrorAction other than ThrowError gives the same result:
            // the whole text is kept as literal text. SmartFormat's parser handles
            // OutputErrorInResult, Ignore and MaintainTokens differently from one another.
            if (settings.ParseErrorAction == ErrorAction.ThrowError)
            {
                throw new ParsingErrors(format, issues);
            }

            // Otherwise the whole text is kept as literal text.
            var literalOnly = new Format();
            literalOnly.Init(settings, null, format, 0, format.Length);
            var text = new LiteralText();
            text.Init(settings, literalOnly, format, 0, format.Length);
            literalOnly.Items.Add(text);
            return literalOnly;
        }

        private void AddLiteral(Format format, int start, int end)
        {
            if (end <= start)
            {
                return;
            }

            var literal = new LiteralText();
            literal.Init(Settings, format, format.baseString, start, end);
            format.Items.Add(literal);
        }

        private void AddSelector(Placeholder placeholder, int start, int end, int operatorStart)
        {
            var selector = new Selector();
            selector.Init(Settings, placeholder, placeholder.baseString, start, end, operatorStart, placeholder.Selectors.Count);
            placeholder.Selectors.Add(selector);
        }

        // A last selector after a ',' that is a whole number is the alignment, not a selector.
        private static void ApplyAlignment(Placeholder placeholder)
        {
            var selectors = placeholder.Selectors;
            if (selectors.Count < 2)
            {
                return;
            }

            var last = selectors[selectors.Count - 1];
            if (last.Operator.StartsWith(",", StringComparison.Ordinal) && int.TryParse(last.RawText, out var alignment))
            {
                placeholder.Alignment = alignment;
                selectors.RemoveAt(selectors.Count - 1);
            }
        }

        // Returns where the nested format starts, after the formatter name and options when there are some.
        private int ParseFormatterName(string format, int start, Placeholder placeholder, IList<string> names)
        {
            int end = start;
            while (end < format.Length && (char.IsLetterOrDigit(format[end]) || format[end] == '_' || format[end] == '-'))
            {
                end++;
            }

            string name = format.Substring(start, end - start);
            string options = string.Empty;
            int next = end;
            if (next < format.Length && format[next] == '(')
            {
                int close = format.IndexOf(')', next + 1);
                if (close < 0)
                {
                    return start;
                }

                options = format.Substring(next + 1, close - next - 1);
                next = close + 1;
            }

            if (name.Length == 0 || next >= format.Length || (format[next] != ':' && format[next] != '}'))
            {
                return start;
            }

            var comparer = Settings.GetCaseSensitivityComparer();
            if (names == null || !names.Any(known => comparer.Equals(known, name)))
            {
                return start;
            }

            placeholder.FormatterName = name;
            placeholder.FormatterOptions = options;
            return format[next] == ':' ? next + 1 : next;
        }
    }
}
