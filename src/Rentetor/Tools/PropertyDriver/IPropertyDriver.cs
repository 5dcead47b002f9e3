/*
 * Property driver contracts: objects list their driven properties into a set and release them one
 * at a time. Active holds the serialized path of a GameObject's active flag.
 */
using System.Collections.Generic;

namespace Rentetor.Tools.PropertyDriver
{
    public static class GameObjectPropertyPaths
    {
        public const string Active = "m_IsActive";
    }

    public interface IDrivenPropertyRelease
    {
        void ReleaseDrivenProperty(SDrivenProperty property);
    }

    public interface IPropertyDriverObject
    {
        void FillDrivenProperty(HashSet<SDrivenProperty> tracked);
    }
}
