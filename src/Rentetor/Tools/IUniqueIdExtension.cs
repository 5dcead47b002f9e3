/*
 * Helpers for finding objects by their IUniqueId string. They build id maps, search component
 * lists and the transform hierarchy for a matching id, and compare ids. Unless told otherwise, the
 * comparisons are ordinal and ignore case. TryMatchId is the core search: it checks the
 * component's own object, then its parents, then its children.
 */
using System;
using System.Collections.Generic;
using Rentetor.Extensions.StringExt;
using UnityEngine;

namespace Rentetor.Tools
{
    public static class IUniqueIdExtension
    {
        /// <summary>
        /// Fills the pooled map from the items. Null items and empty ids are skipped, and a later
        /// item with the same id overwrites an earlier one. The returned handle manages the pooled
        /// map.
        /// </summary>
        public static PoolableDictionary<string, T> PoolIds<T>(this IEnumerable<T> items, out Dictionary<string, T> map)
            where T : IUniqueId
        {
            var poolableDictionary = PoolableDictionary<string, T>.Pool(out map);
            foreach (var item in items)
            {
                string uniqueId = item?.UniqueId;
                if (uniqueId.IsNullOrEmpty()) continue;
                map[uniqueId] = item;
            }
            return poolableDictionary;
        }

        /// <summary>
        /// Returns the first component, in enumeration order, whose object or hierarchy holds a
        /// matching id.
        /// </summary>
        public static bool TryGetComponentById<T>(this IEnumerable<T> components, string uniqueId, out T item, StringComparison comparison = StringComparison.OrdinalIgnoreCase) where T : Component
        {
            if (uniqueId == null)
            {
                item = default;
                return false;
            }
            
            foreach (T component in components)
            {
                // Because TryMatchId also looks at parents and children, several components under
                // the same parent can all match one id.
                if (TryMatchId(component, uniqueId, comparison) is false) continue;
                item = component;
                return true;
            }

            item = default;
            return false;
        }
        
        /// <summary>
        /// Parents are searched before children, so an id on an ancestor wins over one on a
        /// descendant; when neither holds one, the id is empty.
        /// </summary>
        public static bool TryGetComponentMainId<T>(this T component, out string uniqueId) where T : Component
        {
            if (component.TryGetComponentInParent(true, out IUniqueId id))
            {
                uniqueId = id.UniqueId;
                return true;
            }

            if (component.TryGetComponentInChildren(true, out id))
            {
                uniqueId = id.UniqueId;
                return true;
            }

            uniqueId = string.Empty;
            return false;
        }


        public static bool TryMatchId<T>(this T component, string uniqueId, StringComparison comparison = StringComparison.OrdinalIgnoreCase) where T : Component
        {
            using (component.PoolComponents(out List<IUniqueId> list))
            {
                if (list.TryGetMatchUniqueId(uniqueId, out IUniqueId target, comparison))
                {
                    return true;
                }

                using (component.PoolComponentsInParent(true, out List<IUniqueId> candidates))
                {
                    // The parent search also returns the component's own object, which was already
                    // checked, so those entries are removed first.
                    candidates.RemoveRange(list);
                    if (candidates.TryGetMatchUniqueId(uniqueId, out target, comparison))
                    {
                        return true;
                    }
                }
                
                using (component.PoolComponentsInChildren(false, out List<IUniqueId> children))
                {
                    // The same holds for children, whose list also includes the object's own
                    // components.
                    children.RemoveRange(list);
                    if (children.TryGetMatchUniqueId(uniqueId, out target, comparison))
                    {
                        return true;
                    }
                }
                
                uniqueId = null;
                return false;
            }
        }

        public static bool TryGetMatchUniqueId<T>(this IEnumerable<T> ids, string id, out T match,
                                                  StringComparison comparison = StringComparison.OrdinalIgnoreCase) where T : IUniqueId
        {
            foreach (var test in ids)
            {
                if (test.TryMatch(id, comparison))
                {
                    match = test;
                    return true;
                }
            }

            match = default;
            return false;
        }
        
        public static string SafeUniqueId<T>(this T uniqueId) where T : IUniqueId
        {
            return uniqueId?.UniqueId ?? string.Empty;
        }

        public static bool TryMatch<T>(this T uniqueId, string id, StringComparison comparison = StringComparison.OrdinalIgnoreCase) where T : IUniqueId
        {
            // Compares the whole id, not a prefix of it.
            return id.Safe().Equals(uniqueId.SafeUniqueId(), comparison);
        }
        public static bool TryMatchWeak<T>(this T uniqueId, string id, StringComparison comparison = StringComparison.OrdinalIgnoreCase) where T : IUniqueId
        {
            // A weak match is a prefix test against the UniqueId with its whitespace removed.
            // UniqueId "Iron Sword" becomes "IronSword", so "ironsword_2" matches under the
            // default ignore-case comparison.
            return id.Safe().StartsWith(uniqueId.SafeUniqueId().RemoveWhiteSpace(), comparison);
        }
    }
}
