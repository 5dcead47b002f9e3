/*
 * Serializable string field that holds either a fixed string or a shared StringValue asset.
 */
using System;

namespace Values
{
    [Serializable]
    public class StringValueRef : ValueReference<string, StringValue>
    {
        public StringValueRef(string value) : base(value)
        {
        }
    }
}
