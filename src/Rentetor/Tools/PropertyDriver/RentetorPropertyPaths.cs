/*
 * Maps a member name to the underscore-prefixed backing-field path used by this project's
 * serialized fields.
 */
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools.PropertyDriver
{
    public static class RentetorPropertyPaths
    {
        public static string GetSetterPropertyPath(string nameOfSetter)
        {
            // Null, empty or already prefixed names are returned as given, so "_value" stays
            // "_value".
            if(nameOfSetter.IsNullOrEmpty() || nameOfSetter.StartsWith("_")) return nameOfSetter;
            var firstChar = char.ToLowerInvariant(nameOfSetter[0]);
            // Only the first letter is lowered: "MinValue" becomes "_minValue".
            return $"_{firstChar}{nameOfSetter.Substring(1)}";
        }
    }
}
