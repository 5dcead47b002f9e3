/*
 * Serializable IntRange field that holds either a fixed range or a shared IntRangeValue asset.
 */
using System;

namespace Values
{
    [Serializable]
    public class IntRangeValueRef : ValueReference<IntRange, IntRangeValue>
    {
        public IntRangeValueRef(IntRange value) : base(value)
        {
        }

        public static implicit operator IntRange(IntRangeValueRef v)
        {
            // A null reference converts to default(IntRange).
            if (v == null)
                return default;

            return v.GetValue;
        }
    }
}
