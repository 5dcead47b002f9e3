/*
 * Serializable float field that holds either a fixed float or a shared FloatValue asset, and
 * converts both to and from float.
 */
using System;

namespace Values
{
    [Serializable]
    public class FloatValueRef : ValueReference<float, FloatValue>
    {
        public FloatValueRef(float value) : base(value)
        {
        }

        public static implicit operator float(FloatValueRef v)
        {
            // A null reference converts to zero.
            if (v == null)
                return 0;

            return v.GetValue;
        }

        public static implicit operator FloatValueRef(float v)
        {
            // Lets a float be assigned directly, which produces a new reference in fixed mode.
            return new FloatValueRef(v);
        }
    }
}
