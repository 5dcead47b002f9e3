using Rentetor.Tools;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace System
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Equivalent of Array == null || Array.Length == 0
        /// </summary>
        public static bool IsNullOrEmpty<T>(this T[] array) => array == null || array.Length == 0;

        /// <summary>
        /// Removes the index <paramref name="index"/> in the array and return a new one
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static T[] RemoveAt<T>(this T[] array, int index)
        {
            // Null or an out-of-range index returns the same array unchanged.
            if (array == null)
                return array;
            else if (index < 0 || index >= array.Length)
                return array;

            // Shifts later elements down one slot before trimming, e.g. [a,b,c] at index 1 becomes
            // [a,c,c] and then [a,c].
            for (int i = index, length = array.Length - 1; i < length; i++)
                array[i] = array[i + 1];

            // Array.Resize allocates a new array, so callers must use the returned reference.
            Array.Resize(ref array, array.Length - 1);
            return array;
        }

        /// <summary>
        /// Adds a element <paramref name="item"/> at the end of the array.
        /// The size of the array has increased by one durring this operation.
        /// </summary>
        /// <typeparam name="T">Type of the elements</typeparam>
        /// <param name="array">The array</param>
        /// <param name="item">The element to add</param>
        /// <returns></returns>
        public static T[] Add<T>(this T[] array, T item)
        {
            if (IsNullOrEmpty(array))
            {
                // An empty input array is replaced rather than grown; the result has length 1.
                array = new T[] { item };
                return array;
            }

            var initialCount = array.Length;
            Array.Resize(ref array, initialCount + 1);
            array[initialCount] = item;
            return array;
        }

        public static T[] AddRange<T>(this T[] array, T[] toAdd)
        {
            // When the first array is empty, toAdd itself is returned, not a copy, so later writes
            // to it show through.
            if (IsNullOrEmpty(array))
                return toAdd;

            if (IsNullOrEmpty(toAdd))
                return array;

            var initialCount = array.Length;
            var added = toAdd.Length;

            Array.Resize(ref array, initialCount + added);

            for (int i = 0; i < added; i++)
                array[initialCount + i] = toAdd[i];

            return array;
        }

        /// <summary>
        /// Removes the element <paramref name="item"/> and return a new array without it
        /// </summary>
        public static T[] Remove<T>(this T[] array, T item)
        {
            if (IsNullOrEmpty(array))
                return array;

            // IndexOf gives -1 when the item is absent, which RemoveAt treats as a no-op.
            var index = array.IndexOf(item);
            return array.RemoveAt(index);
        }

        public static List<T> ToList<T>(this T[] array) => new(array);

        public static T Last<T>(this T[] array)
        {
            if (IsNullOrEmpty(array))
                return default;

            return array[array.Length - 1];
        }

        /// <summary>
        /// Array.IndexOf()
        /// </summary>
        public static int IndexOf<T>(this T[] array, T element) => Array.IndexOf(array, element);

        /// <summary>
        /// Indicate if the elements is contains in the array or not
        /// </summary>
        public static bool Contains<T>(this T[] array, T element)
        {
            if (IsNullOrEmpty(array))
                return false;

            for (int i = 0, n = array.Length; i < n; i++)
            {
                // Null elements are allowed; equality comes from the element's Equals, not a
                // reference check.
                if (EqualityComparer<T>.Default.Equals(array[i], element))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns whether or not a given array contains the same things as an other array.
        /// List1.Except(List2);
        /// </summary>
        /// <typeparam name="T">The type of the elements</typeparam>
        /// <param name="list">Host array</param>
        /// <param name="compare">Compared array</param>
        /// <returns></returns>
        public static bool Identical<T>(this T[] list, T[] compare)
        {
            if (IsNullOrEmpty(list) && IsNullOrEmpty(compare))
                return true;
            else if (IsNullOrEmpty(list) && !IsNullOrEmpty(compare) ||
                IsNullOrEmpty(compare) && !IsNullOrEmpty(list))
                return false;
            else if (list.Length != compare.Length)
                return false;

            // Only checks that each element of compare appears in list, so duplicates can hide
            // differences: [a,a] and [a,b] give false, while [a,b] compared with [a,a] gives true.
            for (int i = 0, n = compare.Length; i < n; i++)
            {
                if (!list.Contains(compare[i]))
                    return false;
            }

            return true;
        }

        public static void Clear<T>(this T[] array, T clearValue = default)
        {
            // Throws on a null array, unlike most helpers here.
            for (int i = 0, n = array.Length; i < n; i++)
                array[i] = clearValue;
        }

        public static void FillArrayWith<T>(this T[] array, List<T> list)
        {
            if (list.IsNullOrEmpty())
                return;

            // Copies only as many elements as fit; the remaining array slots keep their old
            // values.
            var toCopy = Mathf.Min(list.Count, array.Length);
            for (int i = 0; i < toCopy; i++)
                array[i] = list[i];
        }

        public static void Sort<T>(this T[] array, IComparer<T> comparer)
        {
            // The list is taken from a pool and handed back when the using block ends, so it must
            // not escape this block.
            using (array.Pool(out var list))
            {
                list.Sort(comparer);
                for (int i = 0; i < list.Count; i++)
                    array[i] = list[i];
            }
        }

        /// <summary>
        /// Set array length
        /// </summary>
        public static T[] SetLength<T>(this T[] array, int length)
        {
            if (array == null)
                return new T[length];

            var currentLength = array.Length;
            if (currentLength == length)
                return array;

            var result = new T[length];
            // Keeps the leading elements, e.g. length 5 resized to 3 keeps the first 3, while
            // resizing to 7 pads with default.
            Array.Copy(array, result, Mathf.Min(length, currentLength));

            return result;
        }

        public static T SafeGet<T>(this T[] array, int index)
        {
            if (IsNullOrEmpty(array))
                return default;

            // Out-of-range indexes clamp to the first or last element rather than failing.
            if (index < 0)
                return array[0];

            if (index >= array.Length)
                return array.Last();

            return array[index];
        }

        /// <summary>
        /// Returns default(T) if the index is out of range
        /// </summary>
        public static T SafeGetWithDefault<T>(this T[] array, int index)
        {
            return array.SafeGetWithDefault(index, default);
        }

        /// <summary>
        /// Basically array[index] but without out of range issues
        /// </summary>
        public static T SafeGetWithDefault<T>(this T[] array, int index, T defaultValue)
        {
            var length = array?.Length ?? 0;
            if (length < 1)
                return defaultValue;
            else if (index < 0)
                return defaultValue;
            else if (index >= length)
                return defaultValue;

            return array[index];
        }

        /// <summary>
        /// Equivalent of Array == null || Array.Length == 0
        /// </summary>
        public static bool IsNullOrEmpty(this Array array) => array == null || array.Length == 0;

        public static Vector2Int GetSize<T>(this T[,] array)
        {
            // An array with a zero-length dimension reports (0,0) even when the other dimension is
            // non-zero.
            if (array.IsNullOrEmpty())
                return Vector2Int.zero;
            else
                return new Vector2Int(array.GetLength(0), array.GetLength(1));
        }
    }
}
