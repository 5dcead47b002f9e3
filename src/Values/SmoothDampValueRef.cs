/*
 * Serializable SSmoothDamp field that holds either a fixed setting or a shared SmoothDampValue
 * asset.
 */
using System;
using Rentetor.Tools;

namespace Values
{
    [Serializable]
    public class SmoothDampValueRef : ValueReference<SSmoothDamp, SmoothDampValue>
    {
        public SmoothDampValueRef(SSmoothDamp value) : base(value)
        {
        }

        public static implicit operator SSmoothDamp(SmoothDampValueRef v)
        {
            // A null reference converts to default(SSmoothDamp).
            if (v == null)
                return default;

            return v.GetValue;
        }

        public static implicit operator SmoothDampValueRef(float v)
        {
            // Builds the setting from a float through SSmoothDamp's explicit cast and returns a
            // reference in fixed mode.
            return new SmoothDampValueRef((SSmoothDamp)v);
        }
    }
}
