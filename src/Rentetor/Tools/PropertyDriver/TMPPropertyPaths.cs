/*
 * Builds property paths with an m_ prefix and a lowered first letter, so "fontSize" becomes
 * "m_fontSize". Color holds a fixed path.
 */
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools.PropertyDriver
{
    public static class TMPPropertyPaths
    {
        public const string Color = "m_fontColor";
        public static string GetSetterPropertyPath(string nameOfSetter)
        {
            // Null, empty or already m_-prefixed input yields an empty string, not the input.
            if(nameOfSetter.IsNullOrEmpty() || nameOfSetter.StartsWith("m_")) return string.Empty;
            var firstChar = char.ToLowerInvariant(nameOfSetter[0]);
            return $"m_{firstChar}{nameOfSetter.Substring(1)}";
        }
    }
}
