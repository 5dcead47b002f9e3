// Stand-in for UnityEngine.GUIContent (Unity's IMGUI module): the text, image and tooltip a control shows.
namespace UnityEngine
{
    public class GUIContent
    {
        private string _text = string.Empty;
        private string _tooltip = string.Empty;

        public GUIContent()
        {
        }

        public GUIContent(string text) : this(text, null, string.Empty)
        {
        }

        public GUIContent(Texture image) : this(string.Empty, image, string.Empty)
        {
        }

        public GUIContent(string text, Texture image) : this(text, image, string.Empty)
        {
        }

        public GUIContent(string text, string tooltip) : this(text, null, tooltip)
        {
        }

        public GUIContent(Texture image, string tooltip) : this(string.Empty, image, tooltip)
        {
        }

        public GUIContent(string text, Texture image, string tooltip)
        {
            this.text = text;
            this.image = image;
            this.tooltip = tooltip;
        }

        public GUIContent(GUIContent src)
        {
            // A null source leaves empty content in this stub, unlike Unity, whose copy
            // constructor reads the source's fields and so throws a NullReferenceException.
            if (src == null)
            {
                return;
            }
            text = src.text;
            image = src.image;
            tooltip = src.tooltip;
        }

        /// <summary>An empty content: draws nothing.</summary>
        public static GUIContent none { get; } = new GUIContent(string.Empty);

        /// <summary>Never null: null is kept as an empty string.</summary>
        public string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        public Texture image { get; set; }

        public string tooltip
        {
            get => _tooltip;
            set => _tooltip = value ?? string.Empty;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
