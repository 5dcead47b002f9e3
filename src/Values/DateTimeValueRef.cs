/*
 * Serializable DateTime field that holds either a fixed value or a shared DateTimeValue asset.
 */
using System;

namespace Values
{
    [Serializable]
    public class DateTimeValueRef : ValueReference<DateTime, DateTimeValue>
    {
        public DateTimeValueRef(DateTime value) : base(value)
        {
        }
    }
}
