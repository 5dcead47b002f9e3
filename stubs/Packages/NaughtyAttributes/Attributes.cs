// Stand-in for NaughtyAttributes (an inspector-attribute package): the project only imports the namespace;
// Expandable is the one attribute given, a plain attribute with no inspector behind it.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ExpandableAttribute : Attribute
    {
    }
}
