/*
 * Maps keys to Addressables asset references stored on a scriptable asset, with a serialized
 * default reference as the fallback. Subclasses supply the backing dictionary, and the read-only
 * dictionary members pass straight through to it. TryGetValue returns the default on a null or
 * missing key, while TryGetValueNoFallback reports only real entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Assertions;

namespace Rentetor.Tools.Tables
{
    public abstract class AssetReferenceTable<TKey, TAsset> : RentetorScriptableObject, IReadOnlyDictionary<TKey, TAsset>, IEnumerable<KeyValuePair<TKey, TAsset>>, IEnumerable, IReadOnlyCollection<KeyValuePair<TKey, TAsset>>, IValueProvider<TKey, TAsset> where TAsset : AssetReference
    {
        [SerializeField]
        private TAsset _default;

        protected abstract IDictionary<TKey, TAsset> Dictionary { get; }

        public IEnumerable<TKey> Keys => Dictionary.Keys;

        public IEnumerable<TAsset> Values => Dictionary.Values;

        public int Count => Dictionary.Count;

        public TAsset this[TKey key] => Dictionary[key];

        public bool TryGetValue(TKey key, out TAsset value)
        {
            // The null check runs before the lookup, so a null key goes straight to the fallback
            // and never reaches the dictionary.
            if (key != null && Dictionary.TryGetValue(key, out value))
            {
                return true;
            }

            return TryGetFallBack(key, out value);
        }

        /// <summary>
        /// On a null or missing key this returns null with false and never looks at _default.
        /// </summary>
        public bool TryGetValueNoFallback(TKey key, out TAsset value)
        {
            if (key != null && Dictionary.TryGetValue(key, out value))
            {
                return true;
            }

            value = default;
            return false;
        }

        /// <summary>
        /// The key is ignored here. The default counts only when its runtime key is valid, so an
        /// unset reference means no fallback. Subclasses can override this to pick a fallback per
        /// key.
        /// </summary>
        protected virtual bool TryGetFallBack(TKey key, out TAsset value)
        {
            value = _default;
            return value.RuntimeKeyIsValid();
        }

        public bool ContainsKey(TKey key)
        {
            return Dictionary.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<TKey, TAsset>> GetEnumerator()
        {
            return Dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Dictionary.GetEnumerator();
        }
    }
}
