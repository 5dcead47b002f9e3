// Stand-in for UnityEngine.Localization.SmartFormat.Core.Parsing.FormatItem, Format, Placeholder, Selector
// and LiteralText (Unity's Localization package, its SmartFormat fork): the parsed form of a format string.
// Each item is a range (startIndex..endIndex) of a shared base string; items are reusable through
// Init and Clear as in the fork.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Localization.SmartFormat.Core.Settings;

namespace UnityEngine.Localization.SmartFormat.Core.Parsing
{
    public abstract class FormatItem
    {
        public string baseString;
        public int startIndex;
        public int endIndex;

        public SmartSettings SmartSettings { get; protected set; }

        public FormatItem Parent { get; protected set; }

        /// <summary>The text of this item in the base string.</summary>
        public string RawText
        {
            get
            {
                if (baseString == null || endIndex <= startIndex)
                {
                    return string.Empty;
                }

                return baseString.Substring(startIndex, endIndex - startIndex);
            }
        }

        /// <summary>Covers the parent's base string from startIndex to its end.</summary>
        public void Init(SmartSettings smartSettings, FormatItem parent, int startIndex)
        {
            Init(smartSettings, parent, parent?.baseString, startIndex, parent?.baseString?.Length ?? startIndex);
        }

        public void Init(SmartSettings smartSettings, FormatItem parent, int startIndex, int endIndex)
        {
            Init(smartSettings, parent, parent?.baseString, startIndex, endIndex);
        }

        public void Init(SmartSettings smartSettings, FormatItem parent, string baseString, int startIndex, int endIndex)
        {
            SmartSettings = smartSettings;
            Parent = parent;
            this.baseString = baseString;
            this.startIndex = startIndex;
            this.endIndex = endIndex;
        }

        public virtual void Clear()
        {
            SmartSettings = null;
            Parent = null;
            baseString = null;
            startIndex = 0;
            endIndex = 0;
        }

        public override string ToString() => RawText;
    }

    /// <summary>A run of literal text; backslash escapes are converted when the settings ask for it.</summary>
    public class LiteralText : FormatItem
    {
        public override string ToString()
        {
            var raw = RawText;
            if (SmartSettings == null || !SmartSettings.ConvertCharacterStringLiterals || raw.IndexOf('\\') < 0)
            {
                return raw;
            }

            var sb = new StringBuilder(raw.Length);
            for (int i = 0; i < raw.Length; i++)
            {
                var c = raw[i];
                if (c != '\\' || i == raw.Length - 1)
                {
                    sb.Append(c);
                    continue;
                }

                var next = raw[++i];
                switch (next)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case '0': sb.Append('\0'); break;
                    case 'a': sb.Append('\a'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'v': sb.Append('\v'); break;
                    case '\\':
                    case '\'':
                    case '"':
                    case '{':
                    case '}':
                    case ':':
                    case '|':
                    case '(':
                    case ')':
                        sb.Append(next);
                        break;
                    default:
                        sb.Append(c).Append(next);
                        break;
                }
            }

            return sb.ToString();
        }
    }

    /// <summary>One selector of a placeholder, with the operator text that precedes it.</summary>
    public class Selector : FormatItem
    {
        public int operatorStart;

        /// <summary>The index of this selector in its placeholder.</summary>
        public int SelectorIndex { get; internal set; }

        /// <summary>The operator text before the selector, such as "." or "," or "[".</summary>
        public string Operator => baseString != null && startIndex > operatorStart ? baseString.Substring(operatorStart, startIndex - operatorStart) : string.Empty;

        public void Init(SmartSettings smartSettings, FormatItem parent, string baseString, int startIndex, int endIndex, int operatorStart, int selectorIndex)
        {
            Init(smartSettings, parent, baseString, startIndex, endIndex);
            this.operatorStart = operatorStart;
            SelectorIndex = selectorIndex;
        }

        public override void Clear()
        {
            base.Clear();
            operatorStart = 0;
            SelectorIndex = 0;
        }
    }

    /// <summary>A "{selectors,alignment:formatter(options):format}" item.</summary>
    public class Placeholder : FormatItem
    {
        private string _formatterName = string.Empty;
        private string _formatterOptions = string.Empty;

        public List<Selector> Selectors { get; } = new List<Selector>();

        /// <summary>How deep the placeholder is nested in formats (1 for a top-level placeholder).</summary>
        public int NestedDepth { get; set; }

        public int Alignment { get; set; }

        public string FormatterName
        {
            get => _formatterName;
            set => _formatterName = value ?? string.Empty;
        }

        public string FormatterOptions
        {
            get => _formatterOptions;
            set => _formatterOptions = value ?? string.Empty;
        }

        /// <summary>The format after the colon, or null when the placeholder has no colon.</summary>
        public Format Format { get; set; }

        public void Init(SmartSettings smartSettings, Format parent, int startIndex, int nestedDepth)
        {
            Init(smartSettings, parent, parent?.baseString, startIndex, startIndex);
            NestedDepth = nestedDepth;
        }

        public override void Clear()
        {
            base.Clear();
            Selectors.Clear();
            NestedDepth = 0;
            Alignment = 0;
            _formatterName = string.Empty;
            _formatterOptions = string.Empty;
            Format = null;
        }

        public override string ToString() => RawText;
    }

    /// <summary>A sequence of literal texts and placeholders.</summary>
    public class Format : FormatItem
    {
        public List<FormatItem> Items { get; } = new List<FormatItem>();

        /// <summary>Whether the format holds placeholders (so formatting it evaluates them).</summary>
        public bool HasNested { get; set; }

        public override void Clear()
        {
            base.Clear();
            Items.Clear();
            HasNested = false;
        }

        /// <summary>The literal text of the format, placeholders left out.</summary>
        public string GetLiteralText()
        {
            var sb = new StringBuilder();
            foreach (var item in Items)
            {
                if (item is LiteralText literal)
                {
                    sb.Append(literal);
                }
            }

            return sb.ToString();
        }

        /// <summary>The part of this format from startIndex (in the base string) to its end.</summary>
        public Format Substring(int start) => Substring(start, endIndex - start);

        /// <summary>
        /// The part of this format between two indexes of the base string: literal texts are cut to the
        /// range; placeholders are kept when they lie inside it.
        /// </summary>
        public Format Substring(int start, int length)
        {
            int end = start + length;
            var sub = new Format();
            sub.Init(SmartSettings, Parent, baseString, start, end);

            foreach (var item in Items)
            {
                if (item.endIndex <= start || item.startIndex >= end)
                {
                    continue;
                }

                if (item is LiteralText)
                {
                    var literal = new LiteralText();
                    literal.Init(SmartSettings, sub, baseString, Math.Max(start, item.startIndex), Math.Min(end, item.endIndex));
                    sub.Items.Add(literal);
                }
                else if (item.startIndex >= start && item.endIndex <= end)
                {
                    sub.Items.Add(item);
                    sub.HasNested |= item is Placeholder;
                }
            }

            return sub;
        }

        /// <summary>The index in the base string of the first literal occurrence of the character, or -1.</summary>
        public int IndexOf(char search) => IndexOf(search, startIndex);

        public int IndexOf(char search, int start)
        {
            foreach (var item in Items)
            {
                if (item.endIndex <= start || !(item is LiteralText))
                {
                    continue;
                }

                int from = Math.Max(start, item.startIndex);
                while (from < item.endIndex)
                {
                    int found = baseString.IndexOf(search, from, item.endIndex - from);
                    if (found < 0)
                    {
                        break;
                    }

                    if (!IsEscaped(found, item.startIndex))
                    {
                        return found;
                    }

                    from = found + 1;
                }
            }

            return -1;
        }

        // A character preceded by an odd number of backslashes is escaped when escapes are converted.
        private bool IsEscaped(int index, int literalStart)
        {
            if (SmartSettings == null || !SmartSettings.ConvertCharacterStringLiterals)
            {
                return false;
            }

            int backslashes = 0;
            for (int i = index - 1; i >= literalStart && baseString[i] == '\\'; i--)
            {
                backslashes++;
            }

            return backslashes % 2 == 1;
        }

        public IList<Format> Split(char search) => Split(search, -1);

        /// <summary>
        /// Splits on the character where it appears in literal text (not inside placeholders); with a
        /// positive maxCount the last part keeps the rest, separators included.
        /// </summary>
        public IList<Format> Split(char search, int maxCount)
        {
            var parts = new List<Format>();
            int start = startIndex;
            while (maxCount <= 0 || parts.Count < maxCount - 1)
            {
                int found = IndexOf(search, start);
                if (found < 0)
                {
                    break;
                }

                parts.Add(Substring(start, found - start));
                start = found + 1;
            }

            parts.Add(Substring(start, endIndex - start));
            return parts;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var item in Items)
            {
                sb.Append(item is LiteralText literal ? literal.ToString() : item.RawText);
            }

            return sb.ToString();
        }
    }
}
