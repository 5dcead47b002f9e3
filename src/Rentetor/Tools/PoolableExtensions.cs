/*
 * Fills pooled lists, sets and dictionaries from existing collections, returns pooled items in
 * bulk, and resizes pooled item lists to an exact count. The filling helpers take a wrapper from
 * the shared pool and copy into its collection, so the caller must free the returned wrapper. The
 * FreeOrGetCount family frees items from the end or gets new ones until the list matches the
 * count. The Unity overloads then reorder the objects so hierarchy order follows list order,
 * optionally with separators between items.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools
{
    public static class PoolableExtensions
    {
        #region Dictionary - Enumerable - List - HasSet
        public static PoolableDictionary<TKey, TValue> PoolDictionary<TKey, TValue>(this IDictionary<TKey, TValue> source, out Dictionary<TKey, TValue> dictionary)
        {
            return PoolableDictionary<TKey, TValue>.Pool(source, out dictionary);
        }

        public static PoolableList<T> Pool<T>(this IEnumerable<T> enumerable, out List<T> list)
        {
            return PoolableList<T>.Pool(enumerable, out list);
        }

        public static PoolableList<T> Pool<T>(this IEnumerable<T> enumerable)
        {
            return Pool(enumerable, out _);
        }

        /// <summary>
        /// Only elements of type T are copied, so nulls and other types are skipped; e.g. an
        /// ArrayList holding 1, "a", 2 pooled as int gives [1, 2].
        /// </summary>
        public static PoolableList<T> Pool<T>(this System.Collections.IEnumerable enumerable, out List<T> list)
        {
            var poolable = PoolableList<T>.Pool(out list);
            foreach (var element in enumerable.Safe())
            {
                if (element is T t)
                {
                    list.Add(t);
                }
            }
            return poolable;
        }

        public static PoolableList<T> Pool<T>(this System.Collections.IEnumerable enumerable)
        {
            return Pool<T>(enumerable, out _);
        }

        /// <summary>
        /// Same type filter as the list version; duplicates collapse because the target is a set.
        /// </summary>
        public static PoolableHashSet<T> PoolHash<T>(this System.Collections.IEnumerable enumerable, out HashSet<T> list)
        {
            var poolable = PoolableHashSet<T>.Pool(out list);
            foreach (var element in enumerable.Safe())
            {
                if (element is T t)
                {
                    list.Add(t);
                }
            }
            return poolable;
        }

        public static PoolableHashSet<T> PoolHash<T>(this IEnumerable<T> enumerable, out HashSet<T> hashSet)
        {
            var poolable = PoolableHashSet<T>.Pool(out hashSet);
            foreach (var element in enumerable.Safe())
            {
                hashSet.Add(element);
            }
            return poolable;
        }

        public static PoolableHashSet<T> PoolHash<T>(this List<T> enumerable, out HashSet<T> hashSet)
        {
            var poolable = PoolableHashSet<T>.Pool(out hashSet);
            foreach (var element in enumerable.Safe())
            {
                hashSet.Add(element);
            }
            return poolable;
        }

        public static PoolableHashSet<T> PoolHash<T>(this HashSet<T> enumerable, out HashSet<T> hashSet)
        {
            var poolable = PoolableHashSet<T>.Pool(out hashSet);
            hashSet.AddRange(enumerable);
            return poolable;
        }

        /// <summary>
        /// Copies everything, then removes failing elements walking backwards so removals don't
        /// shift indices still to be visited; e.g. [1, 2, 3, 4] with an is-even predicate becomes
        /// [2, 4]. A null predicate keeps every element.
        /// </summary>
        public static PoolableList<T> PoolMatches<T>(this IEnumerable<T> enumerable, Predicate<T> predicate, out List<T> list)
        {
            var poolable = PoolableList<T>.Pool(enumerable, out list);
            if (predicate != null)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var element = list[i];
                    if (predicate(element) == false)
                    {
                        list.RemoveAt(i);
                    }
                }
            }
            return poolable;
        }

        public static void Free<T>(this IEnumerable<T> elements) where T : IPoolable, new()
        {
            StaticPooler<T>.Free(elements);
        }

        public static void Free<T>(this ICollection<T> elements) where T : IPoolable, new()
        {
            StaticPooler<T>.Free(elements);
        }

        public static void FreeAndClear<T>(this List<T> elements) where T : IPoolable, new()
        {
            StaticPooler<T>.FreeAndClear(elements);
        }

        /// <summary>
        /// Clearing after freeing stops the set from still holding elements the pool may hand out
        /// again.
        /// </summary>
        public static void FreeAndClear<T>(this HashSet<T> elements) where T : IPoolable, new()
        {
            StaticPooler<T>.Free(elements);
            elements.Clear();
        }

        /// <summary>
        /// Only the keys go back to the pool; the values are simply dropped by the clear.
        /// </summary>
        public static void FreeKeysAndClear<TKey, TValue>(this Dictionary<TKey, TValue> elements) where TKey : IPoolable, new()
        {
            StaticPooler<TKey>.Free(elements.Keys);
            elements.Clear();
        }

        public static void FreeValuesAndClear<TKey, TValue>(this Dictionary<TKey, TValue> elements) where TValue : IPoolable, new()
        {
            StaticPooler<TValue>.Free(elements.Values);
            elements.Clear();
        }

        /// <summary>
        /// Values are freed before keys, and the dictionary is emptied afterwards so it keeps no
        /// pooled keys or values.
        /// </summary>
        public static void FreeAndClear<TKey, TValue>(this Dictionary<TKey, TValue> elements) where TKey : IPoolable, new() where TValue : IPoolable, new()
        {
            StaticPooler<TValue>.Free(elements.Values);
            StaticPooler<TKey>.Free(elements.Keys);
            elements.Clear();
        }

        /// <summary>
        /// Frees each item in the pooled list, empties it, then returns the wrapper itself; a null
        /// wrapper or inner list is skipped.
        /// </summary>
        public static void FreeItemsAndList<T>(this PoolableList<T> list) where T : IPoolable, new()
        {
            if (list != null)
            {
                var content = list.List;
                if (content != null)
                {
                    content.FreeAndClear();
                }
                list.Free();
            }
        }
        #endregion

        #region FreeOrGetCount
        /// <summary>
        /// Resizes the list through the shared pool for T. Surplus items come off the end, so the
        /// first count items keep their order; e.g. five items with count 3 frees the items at
        /// indices 4 and then 3, while one item with count 3 gets two new ones.
        /// </summary>
        public static void FreeOrGetCount<T>(this List<T> list, int count) where T : IPoolable, new()
        {
            // Free Items
            for (int i = list.Count; i > count; i--)
            {
                list.RemoveAtAndGet(i - 1).Free();
            }

            // Add Items
            for (int i = list.Count; i < count; i++)
            {
                // New items come from the shared pool, which creates them when none are available.
                T item = StaticPooler<T>.Get();
                list.Add(item);
            }
        }

        /// <summary>
        /// Same resize through a given pooler; a null pooler leaves the list untouched.
        /// </summary>
        public static void FreeOrGetCount<T>(this Pooler<T> pooler, List<T> list, int count) where T : IPoolable
        {
            if (pooler == null) 
            { 
                return; 
            }

            // Free Items
            for (int i = list.Count; i > count; i--)
            {
                T item = list.RemoveAtAndGet(i - 1);
                pooler.Free(item);
            }

            // Add Items
            for (int i = list.Count; i < count; i++)
            {
                T item = pooler.Get();
                list.Add(item);
            }
        }

        /// <summary>
        /// Skips resizing when there is no prefab to instantiate from. After resizing, each item is
        /// moved to last sibling in list order, so the hierarchy order ends up matching the list.
        /// </summary>
        public static void FreeOrGetCount<TItem>(this BehaviourPooler<TItem> pooler, List<TItem> list, int count) where TItem : UnityEngine.MonoBehaviour, IPoolable
        {
            if (pooler == null || pooler.Prefab.IsNull())
            {
                return;
            }

            FreeOrGetCount((Pooler<TItem>)pooler, list, count);

            // Set last sibling
            foreach (TItem item in list)
            {
                item.SafeSetLastSibling();
            }
        }

        /// <summary>
        /// Keeps count items and count - 1 separators, then moves them to last sibling alternately;
        /// e.g. count 3 gives item0, sep0, item1, sep1, item2. A count of zero or less frees every
        /// item and every separator.
        /// </summary>
        public static void FreeOrGetCount<TItem, TSeparator>(this Pooler<TItem> pooler, List<TItem> list, int count, Pooler<TSeparator> separatorPooler, List<TSeparator> separators) where TItem : UnityEngine.MonoBehaviour, IPoolable where TSeparator : UnityEngine.MonoBehaviour, IPoolable
        {
            if (count <= 0)
            {
                pooler.FreeOrGetCount(list, 0);
                separatorPooler.FreeOrGetCount(separators, 0);
                return;
            }

            pooler.FreeOrGetCount(list, count);
            separatorPooler.FreeOrGetCount(separators, count - 1);

            // Set last sibling
            for (int i = 0; i < count; i++)
            {
                list.SafeGetWithDefault(i).SafeSetLastSibling();

                if (i < (count - 1))
                {
                    separators.SafeGetWithDefault(i).SafeSetLastSibling();
                }
            }
        }

        /// <summary>
        /// Without a separator prefab it resizes the items alone and leaves the separator list as
        /// it is; otherwise it follows the same steps as the Pooler overload above.
        /// </summary>
        public static void FreeOrGetCount<TItem, TSeparator>(this BehaviourPooler<TItem> pooler, List<TItem> list, int count, BehaviourPooler<TSeparator> separatorPooler, List<TSeparator> separators) where TItem : UnityEngine.MonoBehaviour, IPoolable where TSeparator : UnityEngine.MonoBehaviour, IPoolable
        {
            if (separatorPooler.Prefab.IsNull())
            {
                FreeOrGetCount(pooler, list, count);
                return;
            }
            
            if (count <= 0)
            {
                pooler.FreeOrGetCount(list, 0);
                separatorPooler.FreeOrGetCount(separators, 0);
                return;
            }

            pooler.FreeOrGetCount(list, count);
            separatorPooler.FreeOrGetCount(separators, count - 1);

            // Set last sibling
            for (int i = 0; i < count; i++)
            {
                list.SafeGetWithDefault(i).SafeSetLastSibling();

                if (i < (count - 1))
                {
                    separators.SafeGetWithDefault(i).SafeSetLastSibling();
                }
            }
        }
        #endregion



        #region Pooler Component
        public static void FreeOrGetCount<T>(this BehaviourPoolerComponent<T> pooler, int count) where T : UnityEngine.MonoBehaviour, IPoolable
        {
            FreeOrGetCount(pooler.Pooler, pooler.Items, count);
        }

        /// <summary>
        /// A missing item component does nothing, and a missing separator component resizes the
        /// items alone.
        /// </summary>
        public static void FreeOrGetCount<TItem, TSeparator>(this BehaviourPoolerComponent<TItem> pooler, int count, BehaviourPoolerComponent<TSeparator> separatorPooler) where TItem : UnityEngine.MonoBehaviour, IPoolable where TSeparator : UnityEngine.MonoBehaviour, IPoolable
        {
            if (pooler.IsNull())
            {
                return;
            }

            if (separatorPooler.IsNull())
            {
                pooler.FreeOrGetCount(count);
                return;
            }

            FreeOrGetCount(pooler.Pooler, pooler.Items, count, separatorPooler.Pooler, separatorPooler.Items);
        }
        #endregion
    }

}
