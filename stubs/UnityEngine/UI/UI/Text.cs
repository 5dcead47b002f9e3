// Stand-in for UnityEngine.UI.Text (Unity's uGUI package): only the members the project calls. Without
// font metrics its layout sizes estimate each character at half the font size wide and each line at
// the font size times lineSpacing high.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private float m_LineSpacing = 1f;

        protected Text()
        {
        }

        public virtual string text
        {
            get => m_Text;
            set
            {
                value ??= string.Empty;
                if (m_Text == value)
                {
                    return;
                }

                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font
        {
            get => m_Font;
            set
            {
                if (m_Font == value)
                {
                    return;
                }

                m_Font = value;
                SetAllDirty();
            }
        }

        public int fontSize
        {
            get => m_FontSize;
            set => SetLayoutProperty(ref m_FontSize, value);
        }

        public FontStyle fontStyle
        {
            get => m_FontStyle;
            set => SetLayoutProperty(ref m_FontStyle, value);
        }

        public TextAnchor alignment
        {
            get => m_Alignment;
            set => SetLayoutProperty(ref m_Alignment, value);
        }

        public bool supportRichText
        {
            get => m_RichText;
            set => SetLayoutProperty(ref m_RichText, value);
        }

        public float lineSpacing
        {
            get => m_LineSpacing;
            set => SetLayoutProperty(ref m_LineSpacing, value);
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth => 0f;

        // The longest line, each character half the font size wide.
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in Lines())
                {
                    longest = Mathf.Max(longest, line.Length);
                }

                return longest * m_FontSize * 0.5f;
            }
        }

        public virtual float flexibleWidth => -1f;

        public virtual float minHeight => 0f;

        public virtual float preferredHeight => string.IsNullOrEmpty(m_Text) ? 0f : Lines().Length * m_FontSize * m_LineSpacing;

        public virtual float flexibleHeight => -1f;

        public virtual int layoutPriority => 0;

        private string[] Lines()
        {
            // Anything between < and > is dropped here, tag or not. Unity's rich text leaves tags
            // it does not recognise visible.
            string shown = m_RichText ? System.Text.RegularExpressions.Regex.Replace(m_Text ?? string.Empty, "<[^>]*>", string.Empty) : m_Text ?? string.Empty;
            return shown.Split('\n');
        }

        private void SetLayoutProperty<T>(ref T field, T value)
        {
            if (field.Equals(value))
            {
                return;
            }

            field = value;
            SetVerticesDirty();
            SetLayoutDirty();
        }
    }
}
