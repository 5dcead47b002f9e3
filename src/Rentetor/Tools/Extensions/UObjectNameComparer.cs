/*
 * Sorts lists of Unity objects by the string each object's GetName returns, using one shared
 * comparer instance for each element type.
 */
using Rentetor.Tools.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Extensions
{
    public class UObjectNameComparer<T> : Comparer<T> where T : UnityEngine.Object
    {
        private static UObjectNameComparer<T> _instance;
        /// <summary>
        /// Created lazily on first use and then reused, with one instance for each closed T.
        /// </summary>
        public static UObjectNameComparer<T> Instance => _instance ?? (_instance = new UObjectNameComparer<T>());

        /// <summary>
        /// Ordering is the string CompareTo of the two names.
        /// </summary>
        public override int Compare(T x, T y) => x.GetName().CompareTo(y.GetName());
    }

    public static class ObjectComparerExtension
    {
        public static void SortByName<T>(this List<T> list) where T : UnityEngine.Object
        {
            // Null or empty lists return without calling Sort.
            if (list.IsNullOrEmpty()) return;

            list.Sort(UObjectNameComparer<T>.Instance);
        }
    }
}
