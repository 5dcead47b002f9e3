// Stand-in only (no Unity counterpart): the plain rich-text parser and fixed-advance layout that
// the TMP_Text stand-in uses to fill its textInfo. Every character advances by half the font size
// (sprites by the full size); lines are one font size high and wrap at spaces (or, for a word
// longer than the line, between characters).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TMPro
{
    internal struct TMP_ParsedCharacter
    {
        public char character;
        public int index;
        public int stringLength;
        public TMP_TextElementType elementType;
        public TMP_SpriteAsset spriteAsset;
        public int spriteIndex;
        public bool noBreak;
        public FontStyles style;
        public Color32 color;
    }

    internal struct TMP_ParsedLink
    {
        public string id;
        public int idIndex;
        public int idLength;
        public int firstCharacter;
        public int length;
    }

    internal sealed class TMP_ParsedText
    {
        public readonly List<TMP_ParsedCharacter> characters = new List<TMP_ParsedCharacter>();
        public readonly List<TMP_ParsedLink> links = new List<TMP_ParsedLink>();
    }

    internal struct TMP_LineRange
    {
        public int first;
        public int last;
        /// <summary>From the first character's origin to the last non-blank character's advance.</summary>
        public float width;
    }

    internal sealed class TMP_Layout
    {
        public float fontSize;
        public float[] origins;
        public float[] advances;
        public int[] lineOf;
        public readonly List<TMP_LineRange> lines = new List<TMP_LineRange>();

        /// <summary>
        /// Line height, ascender and descender are fixed here: the height is the size itself and
        /// the others are 0.8 and -0.2 of it (size 16 gives 16, 12.8 and -3.2). TextMeshPro reads
        /// these from the font asset's face info.
        /// </summary>
        public float LineHeight => fontSize;
        public float Ascender => fontSize * 0.8f;
        public float Descender => fontSize * -0.2f;
        public float Height => lines.Count * LineHeight;

        public float MaxLineWidth
        {
            get
            {
                float max = 0f;
                foreach (TMP_LineRange line in lines)
                {
                    max = Mathf.Max(max, line.width);
                }
                return max;
            }
        }
    }

    internal static class TMP_TextParser
    {
        private const int MaxStyleDepth = 8;
        private const float Epsilon = 0.001f;

        private static readonly HashSet<string> KnownTags = new HashSet<string>
        {
            "b", "i", "u", "s", "mark", "sub", "sup", "lowercase", "uppercase", "allcaps", "smallcaps",
            "color", "alpha", "size", "font", "font-weight", "material", "noparse", "nobr", "link", "a",
            "style", "sprite", "br", "nbsp", "zwsp", "zwj", "shy", "cr", "voffset", "indent", "line-indent",
            "line-height", "margin", "margin-left", "margin-right", "mspace", "cspace", "space", "pos",
            "align", "width", "rotate", "gradient", "page", "action", "class",
        };

        private sealed class State
        {
            public TMP_Text owner;
            public TMP_ParsedText result;
            public bool richText;
            public FontStyles baseStyle;
            public readonly List<Color32> colors = new List<Color32>();
            public int alphaOverride = -1;
            public int bold, italic, underline, strike, mark, sub, sup, lower, upper, smallCaps;
            public int noBreak;
            public bool noParse;
            public int openLink = -1;
            public readonly List<TMP_Style> styles = new List<TMP_Style>();
        }

        private struct Tag
        {
            public string name;
            public bool closing;
            public string value;
            public int valueIndex;
            public Dictionary<string, string> attributes;
        }

        /// <summary>
        /// Splits the owner's rich text into characters (tags removed when rich text is on) and
        /// link ranges.
        /// </summary>
        public static TMP_ParsedText Parse(TMP_Text owner, string text)
        {
            State state = new State
            {
                owner = owner,
                result = new TMP_ParsedText(),
                richText = owner.richText,
                baseStyle = owner.fontStyle,
            };
            state.colors.Add(owner.color);

            TMP_Style textStyle = owner.richText ? owner.textStyle : null;
            bool styled = textStyle != null && textStyle.hashCode != TMP_Style.NormalStyle.hashCode;
            if (styled)
            {
                ParseSegment(state, textStyle.styleOpeningDefinition, 0, 1);
            }
            ParseSegment(state, text ?? string.Empty, -1, 0);
            if (styled)
            {
                ParseSegment(state, textStyle.styleClosingDefinition, Mathf.Max(0, (text ?? string.Empty).Length - 1), 1);
            }
            CloseLink(state);
            return state.result;
        }

        /// <summary>
        /// Parses one piece of text. When <paramref name="fixedIndex"/> is not negative (text from
        /// a style definition), every character reports that source index.
        /// </summary>
        private static void ParseSegment(State state, string text, int fixedIndex, int depth)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int sourceIndex = fixedIndex >= 0 ? fixedIndex : i;

                if (c == '<' && state.richText)
                {
                    int end = text.IndexOf('>', i + 1);
                    if (end > i + 1 && TryReadTag(text, i, end, out Tag tag)
                        && (!state.noParse || (tag.closing && tag.name == "noparse")))
                    {
                        if (ApplyTag(state, tag, fixedIndex >= 0 ? fixedIndex : tag.valueIndex, sourceIndex, end - i + 1, depth))
                        {
                            i = end + 1;
                            continue;
                        }
                    }
                }

                if (c == '\\' && i + 1 < text.Length && !state.noParse && (text[i + 1] == 'n' || text[i + 1] == 't'))
                {
                    AddCharacter(state, text[i + 1] == 'n' ? '\n' : '\t', sourceIndex, 2);
                    i += 2;
                    continue;
                }

                if (c != '\r')
                {
                    AddCharacter(state, c, sourceIndex, 1);
                }
                i++;
            }
        }

        private static bool TryReadTag(string text, int start, int end, out Tag tag)
        {
            tag = default;
            int i = start + 1;
            if (text[i] == '/')
            {
                tag.closing = true;
                i++;
            }
            int nameStart = i;
            if (i < end && text[i] == '#')
            {
                // <#RRGGBB> is short for <color=#RRGGBB>.
                tag.name = "color";
                tag.value = text.Substring(i, end - i);
                tag.valueIndex = i;
                return !tag.closing;
            }
            while (i < end && text[i] != '=' && text[i] != ' ')
            {
                i++;
            }
            tag.name = text.Substring(nameStart, i - nameStart).ToLowerInvariant();
            if (!KnownTags.Contains(tag.name))
            {
                return false;
            }
            if (i < end && text[i] == '=')
            {
                i++;
                tag.value = ReadValue(text, ref i, end, out tag.valueIndex);
            }
            while (i < end)
            {
                if (text[i] == ' ')
                {
                    i++;
                    continue;
                }
                int keyStart = i;
                while (i < end && text[i] != '=' && text[i] != ' ')
                {
                    i++;
                }
                string key = text.Substring(keyStart, i - keyStart).ToLowerInvariant();
                string value = string.Empty;
                if (i < end && text[i] == '=')
                {
                    i++;
                    value = ReadValue(text, ref i, end, out _);
                }
                tag.attributes ??= new Dictionary<string, string>();
                tag.attributes[key] = value;
            }
            return true;
        }

        private static string ReadValue(string text, ref int i, int end, out int valueIndex)
        {
            if (i < end && (text[i] == '"' || text[i] == '\''))
            {
                char quote = text[i];
                int close = text.IndexOf(quote, i + 1);
                if (close < 0 || close > end)
                {
                    close = end;
                }
                valueIndex = i + 1;
                string quoted = text.Substring(i + 1, close - i - 1);
                i = Mathf.Min(close + 1, end);
                return quoted;
            }
            valueIndex = i;
            int start = i;
            while (i < end && text[i] != ' ')
            {
                i++;
            }
            return text.Substring(start, i - start);
        }

        /// <summary>
        /// Applies a known tag; false when the tag is not valid, so its text is shown as is.
        /// </summary>
        private static bool ApplyTag(State state, Tag tag, int valueSourceIndex, int sourceIndex, int tagLength, int depth)
        {
            int delta = tag.closing ? -1 : 1;
            switch (tag.name)
            {
                case "b": state.bold = Mathf.Max(0, state.bold + delta); return true;
                case "i": state.italic = Mathf.Max(0, state.italic + delta); return true;
                case "u": state.underline = Mathf.Max(0, state.underline + delta); return true;
                case "s": state.strike = Mathf.Max(0, state.strike + delta); return true;
                case "mark": state.mark = Mathf.Max(0, state.mark + delta); return true;
                case "sub": state.sub = Mathf.Max(0, state.sub + delta); return true;
                case "sup": state.sup = Mathf.Max(0, state.sup + delta); return true;
                case "lowercase": state.lower = Mathf.Max(0, state.lower + delta); return true;
                case "uppercase":
                case "allcaps": state.upper = Mathf.Max(0, state.upper + delta); return true;
                case "smallcaps": state.smallCaps = Mathf.Max(0, state.smallCaps + delta); return true;
                case "nobr": state.noBreak = Mathf.Max(0, state.noBreak + delta); return true;
                case "noparse": state.noParse = !tag.closing; return true;
                case "color":
                    if (tag.closing)
                    {
                        if (state.colors.Count > 1)
                        {
                            state.colors.RemoveAt(state.colors.Count - 1);
                        }
                        return true;
                    }
                    if (tag.value != null && ColorUtility.TryParseHtmlString(tag.value, out Color color))
                    {
                        state.colors.Add(color);
                        return true;
                    }
                    return false;
                case "alpha":
                    if (tag.closing)
                    {
                        state.alphaOverride = -1;
                        return true;
                    }
                    if (tag.value != null && tag.value.StartsWith("#")
                        && int.TryParse(tag.value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int alpha))
                    {
                        state.alphaOverride = Mathf.Clamp(alpha, 0, 255);
                        return true;
                    }
                    return false;
                case "link":
                case "a":
                    CloseLink(state);
                    if (!tag.closing)
                    {
                        string id = tag.value;
                        if (tag.name == "a" && tag.attributes != null)
                        {
                            tag.attributes.TryGetValue("href", out id);
                        }
                        state.result.links.Add(new TMP_ParsedLink
                        {
                            id = id ?? string.Empty,
                            idIndex = valueSourceIndex,
                            idLength = (id ?? string.Empty).Length,
                            firstCharacter = state.result.characters.Count,
                        });
                        state.openLink = state.result.links.Count - 1;
                    }
                    return true;
                case "style":
                    return ApplyStyle(state, tag, sourceIndex, depth);
                case "sprite":
                    if (tag.closing)
                    {
                        return false;
                    }
                    AddSprite(state, tag, sourceIndex, tagLength);
                    return true;
                case "br":
                    if (!tag.closing)
                    {
                        AddCharacter(state, '\n', sourceIndex, tagLength);
                    }
                    return true;
                case "nbsp":
                    if (!tag.closing)
                    {
                        AddCharacter(state, '\u00A0', sourceIndex, tagLength);
                    }
                    return true;
                case "zwsp":
                    if (!tag.closing)
                    {
                        AddCharacter(state, '\u200B', sourceIndex, tagLength);
                    }
                    return true;
                default:
                    // Size, font, spacing, position and the like are accepted and removed; the
                    // plain layout ignores them.
                    return true;
            }
        }

        private static bool ApplyStyle(State state, Tag tag, int sourceIndex, int depth)
        {
            if (tag.closing)
            {
                if (state.styles.Count == 0)
                {
                    return true;
                }
                TMP_Style last = state.styles[state.styles.Count - 1];
                state.styles.RemoveAt(state.styles.Count - 1);
                if (depth < MaxStyleDepth)
                {
                    ParseSegment(state, last.styleClosingDefinition, sourceIndex, depth + 1);
                }
                return true;
            }
            TMP_Style style = FindStyle(state.owner, tag.value);
            if (style == null)
            {
                // An unknown style is dropped with its tag.
                return true;
            }
            state.styles.Add(style);
            if (depth < MaxStyleDepth)
            {
                ParseSegment(state, style.styleOpeningDefinition, sourceIndex, depth + 1);
            }
            return true;
        }

        private static TMP_Style FindStyle(TMP_Text owner, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            TMP_Style style = null;
            if (owner.styleSheet != null)
            {
                style = owner.styleSheet.GetStyle(name);
            }
            if (style == null && TMP_Settings.defaultStyleSheet != null)
            {
                style = TMP_Settings.defaultStyleSheet.GetStyle(name);
            }
            return style;
        }

        private static void AddSprite(State state, Tag tag, int sourceIndex, int tagLength)
        {
            int index = 0;
            string assetName = null;
            if (!string.IsNullOrEmpty(tag.value))
            {
                if (!int.TryParse(tag.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                {
                    assetName = tag.value;
                    index = 0;
                }
            }
            if (tag.attributes != null && tag.attributes.TryGetValue("index", out string indexText))
            {
                int.TryParse(indexText, NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
            }

            TMP_SpriteAsset asset = FindSpriteAsset(state.owner, assetName);
            AddCharacter(state, (char)(0xE000 + Mathf.Clamp(index, 0, 0x18FF)), sourceIndex, tagLength);
            int last = state.result.characters.Count - 1;
            TMP_ParsedCharacter sprite = state.result.characters[last];
            sprite.elementType = TMP_TextElementType.Sprite;
            sprite.spriteAsset = asset;
            sprite.spriteIndex = index;
            state.result.characters[last] = sprite;
        }

        /// <summary>
        /// The text's sprite asset or the default one (or one of their fallbacks) with that name,
        /// else the asset under the default sprite path in Resources; with no name, the text's own
        /// asset or the default one.
        /// </summary>
        private static TMP_SpriteAsset FindSpriteAsset(TMP_Text owner, string assetName)
        {
            TMP_SpriteAsset own = owner.spriteAsset;
            if (assetName == null)
            {
                return own != null ? own : TMP_Settings.defaultSpriteAsset;
            }
            TMP_SpriteAsset found = FindByName(own, assetName, 0);
            if (found == null)
            {
                found = FindByName(TMP_Settings.defaultSpriteAsset, assetName, 0);
            }
            if (found == null)
            {
                found = Resources.Load<TMP_SpriteAsset>(TMP_Settings.defaultSpriteAssetPath + assetName);
            }
            return found;
        }

        private static TMP_SpriteAsset FindByName(TMP_SpriteAsset asset, string assetName, int depth)
        {
            if (asset == null || depth > MaxStyleDepth)
            {
                return null;
            }
            if (asset.name == assetName)
            {
                return asset;
            }
            if (asset.fallbackSpriteAssets != null)
            {
                foreach (TMP_SpriteAsset fallback in asset.fallbackSpriteAssets)
                {
                    TMP_SpriteAsset found = FindByName(fallback, assetName, depth + 1);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static void CloseLink(State state)
        {
            if (state.openLink < 0)
            {
                return;
            }
            TMP_ParsedLink link = state.result.links[state.openLink];
            link.length = state.result.characters.Count - link.firstCharacter;
            state.result.links[state.openLink] = link;
            state.openLink = -1;
        }

        private static void AddCharacter(State state, char c, int sourceIndex, int stringLength)
        {
            FontStyles style = state.baseStyle;
            if (state.bold > 0) style |= FontStyles.Bold;
            if (state.italic > 0) style |= FontStyles.Italic;
            if (state.underline > 0) style |= FontStyles.Underline;
            if (state.strike > 0) style |= FontStyles.Strikethrough;
            if (state.mark > 0) style |= FontStyles.Highlight;
            if (state.sub > 0) style |= FontStyles.Subscript;
            if (state.sup > 0) style |= FontStyles.Superscript;
            if (state.lower > 0) style |= FontStyles.LowerCase;
            if (state.upper > 0) style |= FontStyles.UpperCase;
            if (state.smallCaps > 0) style |= FontStyles.SmallCaps;

            if ((style & (FontStyles.UpperCase | FontStyles.SmallCaps)) != 0)
            {
                c = char.ToUpperInvariant(c);
            }
            else if ((style & FontStyles.LowerCase) != 0)
            {
                c = char.ToLowerInvariant(c);
            }

            Color32 color = state.colors[state.colors.Count - 1];
            if (state.alphaOverride >= 0)
            {
                color.a = (byte)state.alphaOverride;
            }

            state.result.characters.Add(new TMP_ParsedCharacter
            {
                character = c,
                index = sourceIndex,
                stringLength = stringLength,
                elementType = TMP_TextElementType.Character,
                spriteIndex = -1,
                noBreak = state.noBreak > 0,
                style = style,
                color = color,
            });
        }

        public static bool IsBlank(char c)
        {
            return char.IsWhiteSpace(c) || c == '\u200B' || char.IsControl(c);
        }

        private static bool IsBreakOpportunity(TMP_ParsedCharacter c)
        {
            // Only spaces, tabs and zero-width spaces outside <nobr> let a line break here.
            // TextMeshPro can also break after a hyphen.
            return !c.noBreak && c.character != '\u00A0' && (c.character == ' ' || c.character == '\t' || c.character == '\u200B');
        }

        public static float Advance(TMP_ParsedCharacter c, float fontSize)
        {
            if (c.elementType == TMP_TextElementType.Sprite)
            {
                return fontSize;
            }
            switch (c.character)
            {
                case '\n':
                case '\u200B':
                    return 0f;
                case '\t':
                    // A tab always advances twice the size, wherever it sits (size 20 gives 40).
                    // TextMeshPro instead moves on to the next tab stop, using the font asset's
                    // tab width.
                    return fontSize * 2f;
                default:
                    return fontSize * 0.5f;
            }
        }

        /// <summary>
        /// Places the characters on lines at the given size. With <paramref name="wrap"/>, a line
        /// breaks after its last space once a character would pass <paramref name="maxWidth"/>.
        /// </summary>
        public static TMP_Layout Layout(TMP_ParsedText parsed, float fontSize, float maxWidth, bool wrap)
        {
            List<TMP_ParsedCharacter> chars = parsed.characters;
            int count = chars.Count;
            TMP_Layout layout = new TMP_Layout
            {
                fontSize = fontSize,
                origins = new float[count],
                advances = new float[count],
                lineOf = new int[count],
            };
            for (int i = 0; i < count; i++)
            {
                layout.advances[i] = Advance(chars[i], fontSize);
            }

            int lineStart = 0;
            int lastBreak = -1;
            float x = 0f;
            for (int i = 0; i < count; i++)
            {
                TMP_ParsedCharacter c = chars[i];
                if (c.character == '\n')
                {
                    layout.origins[i] = x;
                    CloseLine(layout, chars, lineStart, i);
                    lineStart = i + 1;
                    lastBreak = -1;
                    x = 0f;
                    continue;
                }

                float advance = layout.advances[i];
                if (wrap && !IsBlank(c.character) && i > lineStart && x + advance > maxWidth + Epsilon)
                {
                    if (lastBreak >= lineStart)
                    {
                        CloseLine(layout, chars, lineStart, lastBreak);
                        lineStart = lastBreak + 1;
                        lastBreak = -1;
                        x = 0f;
                        for (int j = lineStart; j < i; j++)
                        {
                            layout.origins[j] = x;
                            x += layout.advances[j];
                        }
                    }
                    if (i > lineStart && x + advance > maxWidth + Epsilon)
                    {
                        // A word longer than the line is broken before this character.
                        CloseLine(layout, chars, lineStart, i - 1);
                        lineStart = i;
                        lastBreak = -1;
                        x = 0f;
                    }
                }

                layout.origins[i] = x;
                x += advance;
                if (IsBreakOpportunity(c))
                {
                    lastBreak = i;
                }
            }
            if (lineStart < count)
            {
                CloseLine(layout, chars, lineStart, count - 1);
            }
            return layout;
        }

        private static void CloseLine(TMP_Layout layout, List<TMP_ParsedCharacter> chars, int first, int last)
        {
            int lineNumber = layout.lines.Count;
            float width = 0f;
            for (int i = first; i <= last; i++)
            {
                layout.lineOf[i] = lineNumber;
                if (!IsBlank(chars[i].character) || chars[i].elementType == TMP_TextElementType.Sprite)
                {
                    width = layout.origins[i] + layout.advances[i] - layout.origins[first];
                }
            }
            layout.lines.Add(new TMP_LineRange { first = first, last = last, width = width });
        }
    }
}
