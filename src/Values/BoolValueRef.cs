/*
 * Serializable bool field that holds either a fixed bool or a link to a shared BoolValue asset.
 */
using System;

namespace Values
{
    [Serializable]
    public class BoolValueRef : ValueReference<bool, BoolValue>
    {
        public BoolValueRef(bool value) : base(value)
        {
        }

        public static implicit operator bool(BoolValueRef v)
        {
            // A null reference converts to false instead of throwing.
            return v != null && v.GetValue;
        }
    }
}
