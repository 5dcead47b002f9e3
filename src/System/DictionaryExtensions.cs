/*
 * Dictionary helpers that avoid exceptions: reads fall back to a default, and writes add or
 * overwrite. Also covers comparison, a counter, reverse lookups by value, and key lookups over
 * lists of IPair items used as small ordered maps. The Safe methods return quietly when the
 * dictionary is null; the plain AddOrReplace and TryGetOrCreateValue do not check for null. Value
 * comparisons go through SafeEquals. The list-based overloads scan linearly and act on the first
 * item whose Key matches, so later duplicates in such a list are never seen.
 */
using Rentetor.Tools;
using Rentetor.Tools.Extensions;
using Sirenix.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace System
{
    /// <summary>
    /// Extensions for standard dictionaries<br/>
    /// In comparison to the vanilla functions, there is no 
    /// <see cref="KeyNotFoundException"/> if you try to get the value <br/>
    /// or no <see cref="ArgumentException"/> if you try to add an existing key
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Gives the value for a given key of a dictionary.
        /// </summary>
        /// <param name="dictionary">Selected dictionary instance</param>
        /// <param name="key">Selected key</param>
        /// <typeparam name="TKey">Type of keys</typeparam>
        /// <typeparam name="TValue">Type of values</typeparam>
        /// <returns>Value for the given key, or null if there is no such key or if the dictionary is null</returns>
        public static TValue SafeGetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            // A missing key and a null or empty dictionary both give default(TValue), so a stored
            // default value looks the same as an absent key.
            if (dictionary.IsNullOrEmpty() || !dictionary.TryGetValue(key, out var value))
                return default;
            return value;
        }

        public static TValue SafeGetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            if (dictionary.IsNullOrEmpty() || !dictionary.TryGetValue(key, out var value))
                return defaultValue;
            return value;
        }

        public static bool TryGetAndRemove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out TValue value)
        {
            // Assigned first so the out value is set even on the early return.
            value = default;
            if (dictionary.IsNullOrEmpty())
                return false;

            if (dictionary.TryGetValue(key, out value))
            {
                dictionary.Remove(key);
                return true;
            }
            return false;
        }

        public static void SafeRemove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            // A null key is skipped because Dictionary's key methods throw on null.
            if (dictionary.IsNullOrEmpty() || key == null)
                return;

            if (dictionary.ContainsKey(key))
                dictionary.Remove(key);
        }

        public static void SafeAddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary.SafeAddOrReplace(key, value, out _);
        }

        public static void SafeAddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value, out TValue previousValue)
        {
            // Nothing is written when the dictionary or key is null; previousValue is then
            // default.
            if (dictionary == null || key == null)
            {
                previousValue = default;
                return;
            }

            dictionary.AddOrReplace(key, value, out previousValue);
        }

        public static void AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary.AddOrReplace(key, value, out _);
        }

        public static void AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value, out TValue previousValue)
        {
            // previousValue gets the old value on a hit and default on a miss. Example: {a:1} with
            // (a,5) leaves {a:5} and previousValue 1; with (b,2) it adds b and previousValue is
            // default.
            if (dictionary.TryGetValue(key, out previousValue))
                dictionary[key] = value;
            else
                dictionary.Add(key, value);
        }

        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, IEnumerable<(TKey key, TValue value)> enumerable)
        {
            if (dictionary == null) return;
            // Uses the indexer, so existing keys and later duplicates in the input overwrite
            // earlier values instead of throwing.
            foreach ((TKey key, TValue value) in enumerable)
                dictionary[key] = value;
        }

        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> dico)
        {
            if (dictionary == null) return;
            // Same overwrite rule as the tuple overload: values from dico win over existing
            // entries.
            foreach (var pair in dico.Safe())
                dictionary[pair.Key] = pair.Value;
        }

        /// <summary>
        /// If the given key exists in the dictionary, returns out <paramref name="value"/>.
        /// If the key doesn't exist, creates a new value then and fills out <paramref name="value"/> with it.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns>true if the key exists</returns>
        public static bool TryGetOrCreateValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out TValue value)
            where TValue : class, new()
        {
            if (dictionary.TryGetValue(key, out value))
            {
                return true;
            }

            // On a miss the new instance is stored and handed out, but false is still returned; a
            // second call with the same key returns true and that same instance.
            dictionary[key] = value = new TValue();
            return false;
        }

        public static bool Identical<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Dictionary<TKey, TValue> toCompare)
        {
            // A null dictionary counts as 0, so null and empty compare as identical.
            var count = dictionary?.Count ?? 0;
            var countToCompare = toCompare?.Count ?? 0;

            if (count != countToCompare)
                return false;
            else if (count < 1)
                return true;

            // With equal counts, finding every key of dictionary in toCompare with an equal value
            // proves the two hold the same pairs.
            foreach ((var key, var value) in dictionary)
            {
                if (!toCompare.TryGetValue(key, out var valueToCompare) || !value.SafeEquals(valueToCompare))
                    return false;
            }

            return true;
        }

        public static void Register<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value, bool toggle)
        {
            if (dictionary == null)
                return;

            // toggle true always writes the value, replacing any previous one.
            if (toggle)
            {
                dictionary[key] = value;
                return;
            }

            // Removal only happens if the stored value equals the given one. With {k:A},
            // Register(k,B,false) leaves A in place, while Register(k,A,false) removes k.
            if (!dictionary.TryGetValue(key, out var oldValue) || !oldValue.SafeEquals(value))
                return;

            dictionary.Remove(key);
        }

        /// <summary>
        /// Dictionary == null || Count == 0
        /// </summary>
        public static bool IsNullOrEmpty<TKey, TValue>(this IDictionary<TKey, TValue> dictionary) => dictionary.IsNullOrEmpty<KeyValuePair<TKey, TValue>>();

        /// <summary>
        /// Add int to an existing value or a base value
        /// </summary>
        /// <typeparam name="TKey">Type of key</typeparam>
        /// <typeparam name="TDico">Type of the dictionary</typeparam>
        /// <param name="dictionary">The dictionary</param>
        /// <param name="key">The key of the content to be reseted / defaulted</param>
        /// <param name="value">The custom value to add</param>
        /// <param name="baseValue">The base value of the <typeparamref cref="int"/></param>
        public static int AddInt<TKey, TDico>(this TDico dictionary, TKey key, int value, int baseValue = 0) where TDico : IDictionary<TKey, int>
        {
            // With no dictionary the sum is returned but not stored anywhere.
            if (dictionary == null)
                return baseValue + value;

            // Example: on an empty dictionary, AddInt(k,3,10) stores and returns 13; a later
            // AddInt(k,2,10) stores and returns 15, because baseValue only applies to a new key.
            if (dictionary.TryGetValue(key, out var currentValue))
                return dictionary[key] = currentValue + value;

            return dictionary[key] = baseValue + value;
        }

        public static IEnumerable<TKey> GetKeysWithValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TValue value)
        {
            // Lazy iterator: nothing runs until the result is enumerated, and changing the
            // dictionary during that enumeration makes Dictionary throw.
            foreach (var pair in dictionary)
            {
                if (value.SafeEquals(pair.Value))
                    yield return pair.Key;
            }
        }

        public static bool TryGetKeyWithValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TValue value, out TKey key)
        {
            // Returns the first matching key in the dictionary's enumeration order.
            foreach (var pair in dictionary)
            {
                if (value.SafeEquals(pair.Value))
                {
                    key = pair.Key;
                    return true;
                }
            }

            key = default;
            return false;
        }

        public static bool TryGetValue<TKey, TValue, TPair>(this IEnumerable<TPair> items, TKey key, out TValue value)
            where TPair : IPair<TKey, TValue>
        {
            // Linear scan that stops at the first pair whose Key matches.
            foreach (var pair in items)
            {
                if (pair.Key.SafeEquals(key))
                {
                    value = pair.Value;
                    return true;
                }
            }

            value = default;
            return false;
        }

        public static bool TryGetValue<TKey, TValue, TPair>(this List<TPair> items, TKey key, out TValue value, out int index)
            where TPair : IPair<TKey, TValue>
        {
            // index is -1 on a miss, so callers can tell a hit from a stored default value.
            for (int i = 0; i < items.Count; i++)
            {
                var current = items[i];
                if (current.Key.SafeEquals(key))
                {
                    value = current.Value;
                    index = i;
                    return true;
                }
            }

            value = default;
            index = -1;
            return false;
        }

        /// <summary>
        /// For items that are their own pair type; TValue is passed as both value and pair type.
        /// </summary>
        public static bool TryGetValue<TKey, TValue>(this List<TValue> items, TKey key, out TValue value, out int index)
            where TValue : IPair<TKey, TValue>
            => items.TryGetValue<TKey, TValue, TValue>(key, out value, out index);

        public static void RemoveKey<TKey, TValue, TPair>(this List<TPair> items, TKey key) where TPair : IPair<TKey, TValue>
        {
            // Only the first item with this key is removed.
            if (items.TryGetValue<TKey, TValue, TPair>(key, out _, out var index))
                items.RemoveAt(index);
        }

        public static void RemoveKey<TKey, TValue>(this List<TValue> items, TKey key) where TValue : IPair<TKey, TValue>
            => items.RemoveKey<TKey, TValue, TValue>(key);

        public static void AddKey<TKey, TValue, TPair>(this List<TPair> items, TPair pair)
            where TPair : IPair<TKey, TValue>
        {
            // An existing key is replaced in place, so its position in the list is kept; a new key
            // is appended at the end.
            if (items.TryGetValue<TKey, TValue, TPair>(pair.Key, out _, out var index))
                items[index] = pair;
            else
                items.Add(pair);
        }

        /// <summary>
        /// Same forwarding as the TryGetValue overload, with TValue as the pair type.
        /// </summary>
        public static void AddKey<TKey, TValue>(this List<TValue> items, TValue item)
            where TValue : IPair<TKey, TValue>
            => items.AddKey<TKey, TValue, TValue>(item);
    }
}
