// Stand-in for TMPro.VertexGradient and TMPro.TMP_ColorGradient (TextMeshPro): the four corner
// colours of a text's vertex gradient, as a struct and as a preset asset.
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color)
        {
            topLeft = color;
            topRight = color;
            bottomLeft = color;
            bottomRight = color;
        }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }

    [System.Serializable]
    public class TMP_ColorGradient : ScriptableObject
    {
        public ColorMode colorMode = ColorMode.FourCornersGradient;
        public Color topLeft = Color.white;
        public Color topRight = Color.white;
        public Color bottomLeft = Color.white;
        public Color bottomRight = Color.white;

        /// <summary>
        /// The four corners as a vertex gradient, following the colour mode (Single uses the
        /// top-left colour everywhere, the gradients copy along their axis).
        /// </summary>
        internal VertexGradient ToVertexGradient()
        {
            switch (colorMode)
            {
                case ColorMode.Single:
                    return new VertexGradient(topLeft);
                case ColorMode.HorizontalGradient:
                    return new VertexGradient(topLeft, topRight, topLeft, topRight);
                case ColorMode.VerticalGradient:
                    return new VertexGradient(topLeft, topLeft, bottomLeft, bottomLeft);
                default:
                    return new VertexGradient(topLeft, topRight, bottomLeft, bottomRight);
            }
        }
    }
}
