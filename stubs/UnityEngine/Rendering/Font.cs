// Stand-in for UnityEngine.Font (Unity's text rendering module): a named font asset with its default size
// that text components and GUI styles refer to (glyphs are not rasterized here).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        private int _fontSize;

        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        // The font's default size; 0 for a font made without one.
        public int fontSize => _fontSize;

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            return new Font(fontname) { _fontSize = size };
        }
    }
}
