using System;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    /// Small helpers on numbers, booleans and flag enums.
    /// </summary>
    public static class NumberExtensions
    {
        /// <summary>
        /// The remainder in [0, modulo), also for negative values: -1 modulo 3 gives 2.
        /// </summary>
        public static int PositiveModulo(this int value, int modulo)
        {
            int result = value % modulo;
            return result < 0 ? result + modulo : result;
        }

        public static float PositiveModulo(this float value, float modulo)
        {
            float result = value % modulo;
            return result < 0 ? result + modulo : result;
        }

        /// <summary>
        /// 1 for true, -1 for false.
        /// </summary>
        public static int ToSign(this bool value) => value ? 1 : -1;

        /// <summary>
        /// 1 for true, 0 for false.
        /// </summary>
        public static int ToInt(this bool value) => value ? 1 : 0;

        public static bool Approximately(this float a, float b) => Mathf.Approximately(a, b);

        public static int Clamp(this int value, int min, int max) => Mathf.Clamp(value, min, max);

        public static TEnum AddFlag<TEnum>(this TEnum value, TEnum flag) where TEnum : Enum
            => (TEnum)Enum.ToObject(typeof(TEnum), Convert.ToInt64(value) | Convert.ToInt64(flag));

        /// <summary>
        /// True when value and flags share at least one bit.
        /// </summary>
        public static bool HasAnyFlag<TEnum>(this TEnum value, TEnum flags) where TEnum : Enum
            => (Convert.ToInt64(value) & Convert.ToInt64(flags)) != 0;
    }
}
