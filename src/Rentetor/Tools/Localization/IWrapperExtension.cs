/*
 * Helpers for Smart Format output that walk chains of IWrapper objects and write values through an
 * IFormattingInfo. Wrappers nest through their Item property, so GetLastItem, SetLastItem and
 * TryGetWrappedItemOfType recurse down that chain. TryGetWrappedItemOfType also steps through
 * INestedVariable.Variable. The Write overloads send ILocalizable values to their own
 * WriteLocalization and unwrap IWrapper values. Any other value is formatted with the current
 * format item, or written as plain text when there is no placeholder.
 */
using Rentetor.Extensions.StringExt;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
namespace Rentetor.Tools.Localization
{
    public static class IWrapperExtension
    {
        /// <summary>
        /// Follows Item links until it reaches a value that is not an IWrapper. For example, a
        /// wrapper around a wrapper around 5 returns 5. A null Item ends the walk and is returned.
        /// </summary>
        public static object GetLastItem(this IWrapper root)
        {
            object item = root.Item;
            while (item is IWrapper wrapper)
            {
                item = wrapper.Item;
            }

            return item;
        }

        /// <summary>
        /// Returns the first value in the chain that is a T, and checks root itself before stepping
        /// inward. A null root, or a chain end that matches nothing, gives false with item set to
        /// default.
        /// </summary>
        public static bool TryGetWrappedItemOfType<T>(this object root, out T item)
        {
            if (root == null)
            {
                item = default;
                return false;
            }

            if (root is T target)
            {
                item = target;
                return true;
            }
            
            // This is assigned before the switch because the default branch returns without
            // setting the out parameter.
            item = default;

            switch (root)
            {
                case INestedVariable nested: return nested.Variable.TryGetWrappedItemOfType(out item);
                case IWrapper wrapper: return wrapper.Item.TryGetWrappedItemOfType(out item);
                default: return false;
            }
        }

        /// <summary>
        /// Replaces the innermost Item of a wrapper chain and keeps every outer wrapper. Each level
        /// reassigns its Item to the returned inner wrapper, and root is returned. If root.Item is
        /// not a wrapper, item replaces it directly.
        /// </summary>
        public static IWrapper SetLastItem(this IWrapper root, object item)
        {
            if (root.Item is IWrapper wrapper)
            {
                root.Item = wrapper.SetLastItem(item);
                return root;
            }

            root.Item = item;
            return root;
        }

        public static void Write(this IFormattingInfo formattingInfo, ILocalizable localizable)
        {
            localizable?.WriteLocalization(formattingInfo);
        }

        public static void Write(this IFormattingInfo formattingInfo, IWrapper wrapper)
        {
            formattingInfo.WriteItem(wrapper?.Item);
        }

        /// <summary>
        /// The order of the cases matters: a value that is both ILocalizable and IWrapper is
        /// written as a localizable.
        /// </summary>
        public static void Write<T>(this IFormattingInfo formattingInfo, T item)
        {
            if (item == null) return;
            
            switch (item)
            {
                case ILocalizable local: formattingInfo.Write(local); break;
                case IWrapper wrapper: formattingInfo.Write(wrapper); break;
                default:
                {
                    var placeholder = formattingInfo.Placeholder;
                    // With no placeholder, the item is written as its ToString text instead of
                    // going through WriteItem.
                    if (placeholder != null)
                    {
                        formattingInfo.WriteItem(item);
                    }
                    else
                    {
                        formattingInfo.Write(item.ToString());
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Turns format into a format item with GetFormatItem and writes it with the current value
        /// as the data. A null or empty format writes nothing.
        /// </summary>
        public static void WriteParse(this IFormattingInfo formattingInfo, string format)
        {
            if (format.IsNullOrEmpty()) return;

            var formatItem = formattingInfo.GetFormatItem(format);

            formattingInfo.Write(formatItem, formattingInfo.CurrentValue);
        }

        public static void WriteFormat<T>(this IFormattingInfo formattingInfo, T item)
        {
            if (item == null) return;
            
            var format = formattingInfo.GetFormatItem();

            formattingInfo.Write(format, item);
        }

        /// <summary>
        /// Works like the overload above but takes an explicit format string. A null item or an
        /// empty format writes nothing.
        /// </summary>
        public static void WriteFormat<T>(this IFormattingInfo formattingInfo, T item, string format)
        {
            if (item == null) return;
            if (format.IsNullOrEmpty()) return;

            var formatItem = formattingInfo.GetFormatItem(format);

            formattingInfo.Write(formatItem, item);
        }
        
        /// <summary>
        /// Takes the same steps as the one-argument WriteFormat. Write&lt;T&gt; calls this method
        /// for plain values that have a placeholder.
        /// </summary>
        public static void WriteItem<T>(this IFormattingInfo formattingInfo, T item)
        {
            if (item == null) return;

            var format = formattingInfo.GetFormatItem();

            formattingInfo.Write(format, item);
        }
        
    }
}
