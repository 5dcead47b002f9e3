/*
 * Shared float asset. Its add and subtract helpers go through Set, so each adjustment notifies
 * listeners.
 */
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/FloatValue")]
    public class FloatValue : Value<float>
    {
        public void Add(float value) => Set(_value + value);
        public void Minus(float value) => Set(_value - value);

        // Casting ----------------------------------------------------------------------

        public static implicit operator float(FloatValue value)
        {
            // A missing or destroyed asset converts to zero.
            if (value == null)
                return 0;

            return value._value;
        }
    }
}
