// Stand-in for UnityEngine.GUIStyle and UnityEngine.GUIStyleState (Unity's IMGUI module): how a control
// looks, and its size. Text is measured with a plain fixed-size character metric (see CharacterWidth and
// lineHeight), not with a real font.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    [System.Serializable]
    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }

    [System.Serializable]
    public sealed class GUIStyle
    {
        /// <summary>The size used when fontSize is 0 and the style has no font of its own.</summary>
        internal const int DefaultFontSize = 12;

        private string _name = string.Empty;

        public GUIStyle()
        {
        }

        /// <summary>Copies every setting; the states and offsets are copied too, not shared.</summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null)
            {
                return;
            }
            _name = other._name;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            onNormal = other.onNormal.Copy();
            onHover = other.onHover.Copy();
            onActive = other.onActive.Copy();
            onFocused = other.onFocused.Copy();
            border = CopyOffset(other.border);
            margin = CopyOffset(other.margin);
            padding = CopyOffset(other.padding);
            overflow = CopyOffset(other.overflow);
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            clipping = other.clipping;
            imagePosition = other.imagePosition;
            contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
            stretchHeight = other.stretchHeight;
        }

        /// <summary>The empty style: no padding, no margin, default font.</summary>
        public static GUIStyle none { get; } = new GUIStyle();

        public string name
        {
            get => _name;
            set => _name = value ?? string.Empty;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();

        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();

        public Font font { get; set; }
        /// <summary>0 means the default size (12 in this stand-in).</summary>
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public TextClipping clipping { get; set; }
        public ImagePosition imagePosition { get; set; }
        public Vector2 contentOffset { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; }
        public bool stretchHeight { get; set; }

        public bool isHeightDependantOnWidth => fixedHeight == 0f && wordWrap && imagePosition != ImagePosition.ImageOnly;

        /// <summary>The font size text is measured at: fontSize, else the font's size, else 12.</summary>
        internal float EffectiveFontSize
        {
            get
            {
                if (fontSize > 0)
                {
                    return fontSize;
                }
                return font != null && font.fontSize > 0 ? font.fontSize : DefaultFontSize;
            }
        }

        /// <summary>The fixed width of one character: 0.6 times the font size (7.2 at the default 12).</summary>
        internal float CharacterWidth => EffectiveFontSize * 0.6f;

        /// <summary>The height of one line of text: 1.25 times the font size (15 at the default 12).</summary>
        public float lineHeight => EffectiveFontSize * 1.25f;

        /// <summary>
        /// The size the content needs in this style: the longest line times the character width by the
        /// number of lines times the line height, with the image beside or above it as imagePosition says,
        /// plus padding; fixedWidth and fixedHeight win when set. Rich text tags take no room.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            List<string> lines = SplitLines(content);
            float textWidth = 0f;
            foreach (string line in lines)
            {
                textWidth = Mathf.Max(textWidth, line.Length * CharacterWidth);
            }
            float textHeight = lines.Count * lineHeight;
            Vector2 size = CombineWithImage(content, textWidth, textHeight, lines.Count == 1 && lines[0].Length == 0);
            size.x += padding.horizontal;
            size.y += padding.vertical;
            if (fixedWidth > 0f)
            {
                size.x = fixedWidth;
            }
            if (fixedHeight > 0f)
            {
                size.y = fixedHeight;
            }
            return size;
        }

        /// <summary>
        /// The height the content needs at the given width. With wordWrap, lines are broken between
        /// words to fit the width left inside the padding (a word longer than a line is cut).
        /// </summary>
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f)
            {
                return fixedHeight;
            }
            if (!wordWrap)
            {
                return CalcSize(content).y;
            }
            int perLine = Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal) / CharacterWidth));
            int lineCount = 0;
            foreach (string line in SplitLines(content))
            {
                lineCount += CountWrappedLines(line, perLine);
            }
            float textHeight = lineCount * lineHeight;
            Texture image = content?.image;
            if (image != null && imagePosition != ImagePosition.TextOnly)
            {
                textHeight = imagePosition == ImagePosition.ImageAbove ? textHeight + image.height
                    : imagePosition == ImagePosition.ImageOnly ? image.height
                    : Mathf.Max(textHeight, image.height);
            }
            return textHeight + padding.vertical;
        }

        public override string ToString()
        {
            return "GUIStyle '" + _name + "'";
        }

        private Vector2 CombineWithImage(GUIContent content, float textWidth, float textHeight, bool noText)
        {
            Texture image = content?.image;
            if (image == null || imagePosition == ImagePosition.TextOnly)
            {
                return new Vector2(textWidth, textHeight);
            }
            float imageWidth = image.width;
            float imageHeight = image.height;
            if (imagePosition == ImagePosition.ImageOnly || noText)
            {
                return new Vector2(imageWidth, imageHeight);
            }
            if (imagePosition == ImagePosition.ImageAbove)
            {
                return new Vector2(Mathf.Max(imageWidth, textWidth), imageHeight + textHeight);
            }
            return new Vector2(imageWidth + textWidth, Mathf.Max(imageHeight, textHeight));
        }

        private List<string> SplitLines(GUIContent content)
        {
            string text = content?.text ?? string.Empty;
            if (imagePosition == ImagePosition.ImageOnly)
            {
                text = string.Empty;
            }
            if (richText)
            {
                text = StripTags(text);
            }
            return new List<string>(text.Replace("\r\n", "\n").Split('\n'));
        }

        private static int CountWrappedLines(string line, int perLine)
        {
            int lines = 1;
            int used = 0;
            foreach (string word in line.Split(' '))
            {
                int length = word.Length;
                int needed = used == 0 ? length : used + 1 + length;
                if (needed <= perLine)
                {
                    used = needed;
                    continue;
                }
                if (used > 0)
                {
                    lines++;
                }
                // A word longer than a line fills whole lines and leaves the rest on the next one.
                while (length > perLine)
                {
                    lines++;
                    length -= perLine;
                }
                used = length;
            }
            return lines;
        }

        /// <summary>Removes rich text tags such as &lt;b&gt; or &lt;color=red&gt;, keeping the text between them.</summary>
        private static string StripTags(string text)
        {
            var builder = new StringBuilder(text.Length);
            int i = 0;
            while (i < text.Length)
            {
                int close = text[i] == '<' ? text.IndexOf('>', i + 1) : -1;
                if (close > i + 1 && IsTag(text.Substring(i + 1, close - i - 1)))
                {
                    i = close + 1;
                    continue;
                }
                builder.Append(text[i]);
                i++;
            }
            return builder.ToString();
        }

        private static bool IsTag(string inside)
        {
            string tag = inside.TrimStart('/');
            int end = tag.IndexOfAny(new[] { '=', ' ' });
            string tagName = (end >= 0 ? tag.Substring(0, end) : tag).ToLowerInvariant();
            return tagName == "b" || tagName == "i" || tagName == "size" || tagName == "color" || tagName == "material"
                || tagName == "quad";
        }

        private static RectOffset CopyOffset(RectOffset offset)
        {
            return offset == null ? new RectOffset() : new RectOffset(offset.left, offset.right, offset.top, offset.bottom);
        }
    }
}
