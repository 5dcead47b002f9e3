/*
 * Serializable TimeSpan field that holds either a fixed span or a shared TimeSpanValue asset.
 */
using System;

namespace Values
{
    [Serializable]
    public class TimeSpanValueRef : ValueReference<TimeSpan, TimeSpanValue>
    {
        public TimeSpanValueRef(TimeSpan value) : base(value)
        {
        }
    }
}
