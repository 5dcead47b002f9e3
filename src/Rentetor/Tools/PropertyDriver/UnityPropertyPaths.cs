/*
 * Builds serialized field paths by adding m_ and raising the first letter, so "minValue" becomes
 * "m_MinValue".
 */
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools.PropertyDriver
{
    public static class UnityPropertyPaths
    {
        public static string GetSetterPropertyPath(string nameOfSetter)
        {
            // Null, empty or already m_-prefixed input yields an empty string.
            if(nameOfSetter.IsNullOrEmpty() || nameOfSetter.StartsWith("m_")) return string.Empty;
            var firstChar = char.ToUpperInvariant(nameOfSetter[0]);
            return $"m_{firstChar}{nameOfSetter.Substring(1)}";
        }
    }
}
