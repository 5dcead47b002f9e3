// Stand-in for Sirenix.Serialization (Odin's serializer): the project only imports the namespace; OdinSerialize,
// the attribute that marks a member for Odin's serializer, is the one type given.
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class OdinSerializeAttribute : Attribute
    {
    }
}
