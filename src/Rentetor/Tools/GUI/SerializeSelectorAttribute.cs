using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    /// <summary>
    /// Inspector marker: the field's object may be picked from objects of the given type (a
    /// GameObject for a component field, for example). It has no effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeSelectorAttribute : PropertyAttribute
    {
        public SerializeSelectorAttribute()
        {
        }

        public SerializeSelectorAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
