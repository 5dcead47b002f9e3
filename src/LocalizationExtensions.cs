/*
 * Formats ints and floats as text under one of three cultures picked by ECultureProvider, with the
 * current UI culture used whenever none is given. Every overload ends in GetCulture, which turns
 * the enum value into a CultureInfo.
 */
using System.Globalization;

public static class LocalizationExtensions
{
    public enum ECultureProvider
    {
        Invariant,
        Current,
        UICurrent,
    }

    #region To string with Culture
    public static string ToCulture(this int value)
    {
        return value.ToCulture(ECultureProvider.UICurrent);
    }

    /// <summary>
    /// Uses the general format with the culture's number symbols, such as its negative sign, so no
    /// digit grouping is added.
    /// </summary>
    public static string ToCulture(this int value, ECultureProvider culture)
    {
        return value.ToString(culture.GetCulture().NumberFormat);
    }

    public static string ToCulture(this int value, string format)
    {
        return value.ToString(format, ECultureProvider.UICurrent.GetCulture());
    }

    public static string ToCulture(this float value)
    {
        return value.ToCulture(ECultureProvider.UICurrent);
    }

    public static string ToCulture(this float value, ECultureProvider culture)
    {
        return value.ToString(culture.GetCulture().NumberFormat);
    }

    public static string ToCulture(this float value, string format)
    {
        return value.ToCulture(format, ECultureProvider.UICurrent);
    }

    public static string ToCulture(this float value, string format, ECultureProvider culture)
    {
        return value.ToString(format, culture.GetCulture());
    }

    /// <summary>
    /// Invariant and any value outside the enum fall to the default arm and give InvariantCulture.
    /// </summary>
    public static CultureInfo GetCulture(this ECultureProvider provider)
    {
        return provider switch
        {
            ECultureProvider.Current => CultureInfo.CurrentCulture,
            ECultureProvider.UICurrent => CultureInfo.CurrentUICulture,
            _ => CultureInfo.InvariantCulture,
        };
    }
    #endregion
}
