// Stand-in for UnityEngine.TextCore (Unity's text core module): the project only imports the namespace;
// GlyphRect (a glyph's rectangle in its atlas texture, in pixels) is the one type given.
using System;

namespace UnityEngine.TextCore
{
    [Serializable]
    public struct GlyphRect : IEquatable<GlyphRect>
    {
        [SerializeField]
        private int m_X;
        [SerializeField]
        private int m_Y;
        [SerializeField]
        private int m_Width;
        [SerializeField]
        private int m_Height;

        public GlyphRect(int x, int y, int width, int height)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
        }

        public GlyphRect(Rect rect)
        {
            m_X = (int)rect.x;
            m_Y = (int)rect.y;
            m_Width = (int)rect.width;
            m_Height = (int)rect.height;
        }

        public static GlyphRect zero => new GlyphRect(0, 0, 0, 0);

        public int x
        {
            get => m_X;
            set => m_X = value;
        }

        public int y
        {
            get => m_Y;
            set => m_Y = value;
        }

        public int width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public int height
        {
            get => m_Height;
            set => m_Height = value;
        }

        public bool Equals(GlyphRect other) => m_X == other.m_X && m_Y == other.m_Y && m_Width == other.m_Width && m_Height == other.m_Height;
        public override bool Equals(object obj) => obj is GlyphRect other && Equals(other);
        public override int GetHashCode() => m_X ^ (m_Y << 8) ^ (m_Width << 16) ^ (m_Height << 24);
        public static bool operator ==(GlyphRect lhs, GlyphRect rhs) => lhs.Equals(rhs);
        public static bool operator !=(GlyphRect lhs, GlyphRect rhs) => !lhs.Equals(rhs);
    }
}
