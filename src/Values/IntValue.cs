/*
 * Shared int asset. Its conversion to int reads the stored field directly, so it bypasses any
 * GetValue override.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/IntValue")]
    public class IntValue : Value<int>
    {
        // Casting ----------------------------------------------------------------------

        public static implicit operator int(IntValue value)
        {
            return value._value;
        }
    }
}
