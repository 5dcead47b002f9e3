/*
 * Shared string asset whose ToString returns the stored string, so the asset can be used directly
 * in text formatting.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/StringValue")]
    public class StringValue : Value<string>
    {
        public override void Set(string newValue)
        {
            base.Set(newValue);
        }

        public override string ToString() => GetValue;
    }
}
