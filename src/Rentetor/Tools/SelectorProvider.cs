/*
 * Resolves SmartFormat selectors to objects of type T through a cache that maps string ids to
 * objects. FillIds takes ids from an id provider and can convert them to id case and strip
 * configured substrings. It also stores shorter forms with configured suffixes trimmed.
 * TryGetValue skips leading prefix selectors, matches the source selector, lets following suffix
 * selectors refine the match, and tells SmartFormat to skip every selector it used. The cache
 * lasts until Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Extensions.StringExt;
using Rentetor.Tools.Localization;
using Rentetor.Tools.Tables;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Output;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.SmartFormat.Core.Settings;



namespace Rentetor.Tools
{
    [Serializable]
    public class SelectorProvider<T> : IValueProvider<ISelectorInfo, T>, IValueProvider<string, T>
    {
        [SerializeField] private bool _idFormat       = true;
        [SerializeField] private bool _ignoreCase     = true;
        [SerializeField] private List<string> _selectorPrefix;
        [SerializeField] private List<string> _selectorSuffix;
        [SerializeField] private List<string> _removes;

        /// <summary>
        /// Every object added so far; all ids are rebuilt from it on each fill.
        /// </summary>
        [NonSerialized] protected HashSet<T>                  _hashset;
        [NonSerialized] protected Dictionary<string, T>       _ids;
        /// <summary>
        /// Hash codes of the enumerables already passed to FillIds.
        /// </summary>
        [NonSerialized] private   HashSet<int>                _enumerablesHashCodes;
        
        protected StringComparison IdComparison => !_ignoreCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        protected StringComparer IdComparer => StringComparer.FromComparison(IdComparison);

        /// <summary>
        /// Clears the cache of Ids and values.
        /// </summary>
        public void Clear()
        {
            _hashset?.Clear();
            _ids?.Clear();
            _enumerablesHashCodes?.Clear();
        }
        public bool FillIds(IEnumerable<T> ids, IValueProvider<T, string> idProvider)
        {
            _enumerablesHashCodes ??= new(5);
            // For most collection types this hash belongs to the instance, so passing the same
            // list again is skipped, even if its contents changed, until Clear.
            int hashCode = ids.GetHashCode();
            
            // Jump if hashCode already exist indicating that we already generated this list.
            if (!_enumerablesHashCodes.Add(hashCode)) return false;

            if (_hashset == null) _hashset = new(ids);
            else if (_hashset.AddRange(ids) <= 0) return false;
            int count = _hashset.Count;
            
            _ids ??= new (count, IdComparer);
            _ids.EnsureCapacity(count);
            
            // All objects, old and new, are processed again, and exact ids overwrite through the
            // indexer.
            foreach (T obj in _hashset)
            {
                if (idProvider.TryGetValue(obj, out string id))
                {
                    if (_idFormat) id = id.ToIdCase(true);
                    
                    foreach (var item in _removes)
                    {
                        id = id.Replace(item, string.Empty, IdComparison);
                    }
                    
                    _ids[id] = obj;
                    
                    for (int i = 0; i < _selectorSuffix.Count; i++)
                    {
                        string selectorFix = _selectorSuffix[i];
                        // Example: with suffix "name", id "sword.name" becomes "sword." and then
                        // "sword", which is also stored for the same object. Each suffix works on
                        // the id left by the one before it.
                        string newId = id.TrimEnd(selectorFix, IdComparison).TrimEnd('.');
                        // An id that is all suffix stops the trimming for this object.
                        if (newId.IsNullOrEmpty()) 
                            break;
                        if (id.SafeEquals(newId, IdComparison) is false)
                        {
                            id      = newId;
                            // A trimmed id never replaces an exact one.
                            _ids.TryAdd(id, obj);
                        }
                    }
                }
            }

            return true;
        }
        
        public bool TryGetValue(ISelectorInfo selectorInfo, IEnumerable<T> ids, IValueProvider<T, string> idProvider, out T output)
        {
            if (TryGetValue(selectorInfo, out output))
            {
                return true;
            }
            // Ids are filled only on a miss, and the lookup is retried only when the fill added
            // something.
            return FillIds(ids, idProvider) && TryGetValue(selectorInfo, out output);
        }

        public bool TryGetValue(ISelectorInfo selectorInfo, out T output)
        {
            // Ensure the Id can match something
            string selector = selectorInfo.SelectorText;
            if (selector.IsNullOrEmpty() || _ids.IsNullOrEmpty())
            {
                output = default;
                return false;
            }
            
            // Keep track of current SelectorIndex
            int selectorIndex = selectorInfo.SelectorIndex;
            var selectors = selectorInfo.Placeholder?.Selectors;
            
            // If no selectors use the default id matching
            if (selectors.IsNullOrEmpty()) return TryGetValue(selector, out output);
            
            int prefixCount = _selectorPrefix.Count;
            // Initialize selectorOffset starting at current selectorIndex
            int selectorOffset = selectorIndex;

            // Ensure our starting index matches no non valid prefix; the last selector is always the source
            for (int i = selectorIndex; i < selectors.Count - 1 && i <= prefixCount; i++)
            {
                // Example: for selectors "the", "sword", "name" with prefix "the" at index 0,
                // "the" matches and the offset becomes 1, then "sword" does not match and the scan
                // stops.
                var testOffset = selectors[i];

                // If the prefix doesn't match, we were at the right index
                if (_selectorPrefix.SafeContains(testOffset.RawText, IdComparison) is false) break;
                
                // If a prefix matches, keep track of the offset
                selectorOffset++;
            }

            // Start with source match
            var currentSource = selectors[selectorOffset];
            
            // If test returns false, stop everything. Unlikely
            if (TryGetValue(currentSource.RawText, out output) is false) return false;

            int suffixCount = _selectorSuffix.Count;
            // The source selector must match on its own before any suffix is tried; a failed
            // source ends the lookup with false.
            selector = currentSource.RawText;
            
            // Immidately start by looking at next idem: each suffix, in order, may consume it
            for (int i = 0; selectorOffset < selectors.Count - 1 && i < suffixCount; i++)
            {
                // Continuing the example, "name" equals the suffix "name", so "sword" + "." +
                // "name" is looked up, and on a hit the output becomes that object and the offset
                // moves to 2. Suffixes are tried in list order, each at most once, and a combined
                // id that misses stops the scan.
                var nextValue = selectors[selectorOffset + 1];
                var suffix = _selectorSuffix[i];
                if (suffix.SafeEquals(nextValue.RawText, IdComparison))
                {
                    selector = selector + nextValue.Operator + suffix;
                    if (TryGetValue(selector, out var testOutput) is false) break;
                    output         = testOutput;
                    selectorOffset++;
                }
            }

            // Each selector used beyond the current one is skipped, two in the example, so
            // SmartFormat does not evaluate "sword" and "name" again.
            while (selectorOffset > selectorIndex)
            {
                selectorInfo.SkipNextSelector();
                selectorOffset--;
            }

            return true;
        }

        public bool TryGetValue(string selectorId, out T output)
        {
            // The dictionary keeps the comparer chosen when it was first created, so changing the
            // case option later does not affect lookups.
            return _ids.TryGetValue(selectorId, out output);
        }
    }
}
