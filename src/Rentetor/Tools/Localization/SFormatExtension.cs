/*
 * Wraps a value according to an SFormat's settings. When linking is on and a non-empty key is
 * given, the value goes inside a Linkable with that key. When a style name is set, the result goes
 * inside a Stylisable. With both settings, the Stylisable is the outer wrapper around the
 * Linkable.
 */
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
    public static class SFormatExtension
    {
        #region Key

        public static object WrappValue(this SFormat format, object value, IUniqueId key) => format.WrappValue(value, key?.UniqueId);
        
        #endregion
        
        public static object WrappValue(this SFormat format, object value)
        {
            // The key is taken from the value itself only when the value implements IUniqueId.
            // Otherwise the empty key means no link is added.
            if (format.link && value is IUniqueId item) return format.WrappValue(value, item.UniqueId);
            return format.WrappValue(value, string.Empty);
        }

        public static object WrappValue(this SFormat format, object value, string key)
        {
            if (format.link && !key.IsNullOrEmpty())
            {
                value = new Linkable()
                {
                    Item = value,
                    Link = key,
                };
            }

            string style = format.style;
            
            if (style.IsNullOrEmpty())
            {
                return value;
            }
            
            return new Stylisable()
            {
                Item = value,
                StyleName = style,
            };
        }
    }
}
