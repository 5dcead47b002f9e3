using System;
using System.Collections;
using System.Collections.Generic;

namespace Rentetor.Tools.Extensions
{
    /// <summary>
    /// Null-safe helpers over collections: a null collection reads as an empty one.
    /// </summary>
    public static class ExtensionsEnumerable
    {
        public static IEnumerable<T> Safe<T>(this IEnumerable<T> enumerable) => enumerable ?? Array.Empty<T>();

        public static IEnumerable Safe(this IEnumerable enumerable) => enumerable ?? Array.Empty<object>();

        public static int SafeCount<T>(this ICollection<T> collection) => collection?.Count ?? 0;

        public static bool SafeEquals<T>(this T a, T b) => EqualityComparer<T>.Default.Equals(a, b);

        /// <summary>
        /// The first item, or default when the sequence is null or empty.
        /// </summary>
        public static T First<T>(this IEnumerable<T> enumerable)
        {
            foreach (var item in enumerable.Safe())
                return item;
            return default;
        }

        /// <summary>
        /// The items that are a T, in order.
        /// </summary>
        public static IEnumerable<T> FilterCast<T>(this IEnumerable enumerable)
        {
            foreach (var item in enumerable.Safe())
                if (item is T t)
                    yield return t;
        }

        public static string Join<T>(this IEnumerable<T> enumerable, string separator) => string.Join(separator, enumerable.Safe());

        public static int Count<T>(IEnumerable<T> enumerable)
        {
            int count = 0;
            foreach (var _ in enumerable.Safe())
                count++;
            return count;
        }

        /// <summary>
        /// Adds the items of source that are a V; the others are skipped.
        /// </summary>
        public static void AddRangeCast<U, V>(this ICollection<V> collection, IEnumerable<U> source)
        {
            foreach (var item in source.Safe())
                if (item is V v)
                    collection.Add(v);
        }

        /// <summary>
        /// Sets value to the first item that is a T; value is left as it is when none is.
        /// </summary>
        public static bool TryGetFirstOfType<T>(this IEnumerable enumerable, ref T value)
        {
            foreach (var item in enumerable.Safe())
            {
                if (item is T t)
                {
                    value = t;
                    return true;
                }
            }
            return false;
        }
    }
}
