// Stand-in for UnityEngine.RectOffset (Unity core module): a class of four int edges, with Add/Remove on a Rect.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Keeps four int edges that Add pushes outward from a Rect and Remove pulls inward.
    /// </summary>
    [Serializable]
    public class RectOffset : IFormattable
    {
        /// <summary>
        /// The edges are plain managed fields here, while Unity's RectOffset keeps them in a native
        /// object.
        /// </summary>
        [SerializeField]
        private int m_Left;
        [SerializeField]
        private int m_Right;
        [SerializeField]
        private int m_Top;
        [SerializeField]
        private int m_Bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            m_Left = left;
            m_Right = right;
            m_Top = top;
            m_Bottom = bottom;
        }

        public int left
        {
            get => m_Left;
            set => m_Left = value;
        }

        public int right
        {
            get => m_Right;
            set => m_Right = value;
        }

        public int top
        {
            get => m_Top;
            set => m_Top = value;
        }

        public int bottom
        {
            get => m_Bottom;
            set => m_Bottom = value;
        }

        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;

        public Rect Add(Rect rect)
        {
            return new Rect(rect.x - m_Left, rect.y - m_Top, rect.width + m_Left + m_Right, rect.height + m_Top + m_Bottom);
        }

        public Rect Remove(Rect rect)
        {
            return new Rect(rect.x + m_Left, rect.y + m_Top, rect.width - m_Left - m_Right, rect.height - m_Top - m_Bottom);
        }

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            return "RectOffset (l:" + left.ToString(format, formatProvider) + " r:" + right.ToString(format, formatProvider)
                + " t:" + top.ToString(format, formatProvider) + " b:" + bottom.ToString(format, formatProvider) + ")";
        }
    }
}
