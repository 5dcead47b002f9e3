/*
 * Serializable int field that holds either a fixed int or a shared IntValue asset.
 */
using System;

namespace Values
{
    [Serializable]
    public class IntValueRef : ValueReference<int, IntValue>
    {
        public IntValueRef(int value) : base(value)
        {
        }

        public static implicit operator int(IntValueRef v)
        {
            // A null reference converts to zero.
            if (v == null)
                return 0;

            return v.GetValue;
        }
    }
}
