using Rentetor.Tools;
using UnityEngine;

namespace System
{
    public static class ColorExtensions
    {
        public static Color RandomColor()
        {
            // Alpha is always 1; only the RGB channels are random.
            return new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1f);
        }

        /// <summary>
        /// Converts the color to a hexadecimal string.
        /// </summary>
        /// <returns>
        /// A string containing the calculated hexadecimal values.
        /// </returns>
        public static string ToHex(this Color color)
        {
            // The alpha digits are written only for translucent colours, so the string is 6 or 8
            // hex digits long.
            if (color.a < 1)
                return ColorUtility.ToHtmlStringRGBA(color);

            return ColorUtility.ToHtmlStringRGB(color);
        }

        /// <summary>
        /// Converts the color to a hexadecimal string, preceded by an hashtag ('#')
        /// </summary>
        /// <returns>
        /// A string containing the calculated hexadecimal values.
        /// </returns>
        public static string ToHexWithHashTag(this Color color) => "#" + color.ToHex();

        public static Color SetAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        /// <summary>
        /// Creates a new <see cref="Color"/> aligned with the provided color.
        /// The transparency is set to 1 or 0
        /// </summary>
        public static Color SetVisible(this Color color, bool visible)
        {
            var alpha = visible ? 1f : 0f;
            return color.SetAlpha(alpha);
        }

        public static Color SetR(this Color color, float r)
        {
            return new Color(r, color.g, color.b, color.a);
        }

        public static Color SetG(this Color color, float g)
        {
            return new Color(color.r, g, color.b, color.a);
        }

        public static Color SetB(this Color color, float b)
        {
            return new Color(color.r, color.g, b, color.a);
        }

        public static Color SetHue(this Color color, float h)
        {
            // Hue, saturation and value are 0 to 1; HSVToRGB returns alpha 1, so the original
            // alpha is lost in these three setters.
            Color.RGBToHSV(color, out float _, out float s, out float v);
            return Color.HSVToRGB(h, s, v);
        }

        public static Color SetSaturation(this Color color, float s)
        {
            Color.RGBToHSV(color, out float h, out float _, out float v);
            return Color.HSVToRGB(h, s, v);
        }

        public static Color SetValue(this Color color, float v)
        {
            Color.RGBToHSV(color, out float h, out float s, out float _);
            return Color.HSVToRGB(h, s, v);
        }

        /// <summary>
        /// Create a new <see cref="Color"/> whose rgb components are clamped between 0 and 1
        /// </summary>
        public static Color Clamp(this Color color)
        {
            // Indexes 0 to 2 are r, g and b; alpha is left untouched.
            for (int i = 0; i < 3; i++)
                color[i] = Mathf.Clamp01(color[i]);

            return color;
        }

        /// <summary>
        /// Create a new <see cref="Color"/> whose rgb components are clamped between 0 and clamp.
        /// </summary>
        public static Color Clamp(this Color color, float clamp)
        {
            // A clamp value below 0 is passed straight to Mathf.Clamp, with a max smaller than its
            // min.
            for (int i = 0; i < 3; i++)
                color[i] = Mathf.Clamp(color[i], 0, clamp);

            return color;
        }

        /// <summary>
        /// Max value between component R, G and B
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static float Max(this Color color)
        {
            return Mathf.Max(Mathf.Max(color.r, color.g), color.b);
        }

        /// <summary>
        /// Min value between component R, G and B
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static float Min(this Color color)
        {
            return Mathf.Min(Mathf.Min(color.r, color.g), color.b);
        }

        public static Color GetDebugColor<T>(this T obj)
        {
            var hash = obj.GetHashCode();
            // Seeding from the hash gives the same fully saturated colour for equal hashes, and
            // the scope restores the random state afterwards.
            using (new RandomScope(hash))
            {
                var h = UnityEngine.Random.value;
                return Color.HSVToRGB(h, 1f, 1f);
            }
        }
    }
}
