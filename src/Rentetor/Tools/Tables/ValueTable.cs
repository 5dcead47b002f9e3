/*
 * Read-only keyed tables with a serialized default: TryGetValue post-processes a found value, and
 * a null or missing key falls back to the default, while the indexer and other members read the
 * dictionary directly.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Sirenix.Utilities;
using UnityEngine;

namespace Rentetor.Tools.Tables
{
    public interface IValueProvider<in TIn, TOut>
    {
        /// <summary>
        /// The sealed indexer gives default(TOut) when TryGetValue fails.
        /// </summary>
        public sealed TOut this[TIn input] { get { TryGetValue(input, out TOut value); return value; } }
        public bool TryGetValue(TIn input, out TOut output);
    }

    public abstract class ValueTable<TKey, TValue> : RentetorScriptableObject, IReadOnlyDictionary<TKey, TValue>, IValueProvider<TKey, TValue>
    {
        [SerializeField] private TValue _default;

        protected abstract IDictionary<TKey, TValue> Dictionary { get; }
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (key is null || !Dictionary.TryGetValue(key, out value)) return TryGetFallBack(key, out value);
            value = PostProcessValue(key, value);
            return true;
        }

        protected virtual bool TryGetFallBack(TKey key, out TValue value)
        {
            value = PostProcessValue(key, _default);
            // The fallback succeeds only when the processed default differs from default(TValue);
            // for an int table with _default 0 it returns false with value 0.
            return !value.SafeEquals(default);
        }

        protected virtual TValue PostProcessValue(TKey key, TValue value) => value;

        public IEnumerable<TKey> Keys => Dictionary.Keys;

        public IEnumerable<TValue> Values => Dictionary.Values;

        public int Count => Dictionary.Count;

        /// <summary>
        /// Unlike TryGetValue, this indexer skips the fallback and PostProcessValue.
        /// </summary>
        public TValue this[TKey key] => Dictionary[key];

        public bool ContainsKey(TKey key) => Dictionary.ContainsKey(key);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Dictionary.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Dictionary.GetEnumerator();
    }
}
