/*
 * Serializable color and gradient fields. Each one holds either a fixed inline value or a link to
 * a shared asset, and reads go through GetValue.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class ColorValueRef : ValueReference<Color, ColorValue>
    {
        /// <summary>
        /// The parameterless constructor starts with opaque white, which matches the null fallback
        /// of the Color conversion below.
        /// </summary>
        public ColorValueRef() : this(new Color(1, 1, 1, 1))
        {
        }

        public ColorValueRef(Color value) : base(value)
        {
        }

        public static implicit operator Color(ColorValueRef colorRef)
        {
            if (colorRef == null)
                return Color.white;

            return colorRef.GetValue;
        }
    }

    [Serializable]
    public class ColorGradientValueRef : ValueReference<Gradient, ColorGradientValue>
    {
        public ColorGradientValueRef() : this(new Gradient())
        {
        }

        public ColorGradientValueRef(Gradient value) : base(value)
        {
        }

        public Color Evaluate(float value)
        {
            // When SafeGetOrDefault yields null, the result is default(Color), which has all four
            // channels at zero.
            return this.SafeGetOrDefault()?.Evaluate(value) ?? default;
        }
    }
}
