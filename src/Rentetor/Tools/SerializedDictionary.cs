/*
 * A Dictionary that Unity can store: at run time the entries live in the base dictionary, and the
 * serializer sees only the list of pairs. OnBeforeSerialize copies every entry into that list, and
 * OnAfterDeserialize rebuilds the dictionary from it, so the two agree only right after one of
 * these calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
    public interface IPair<TKey, TValue>
    {
        TKey Key { get; }
        TValue Value { get; }
    }

    /// <summary>
    /// A key and its value as Unity can serialize them.
    /// </summary>
    [Serializable]
    public class Pair<TKey, TValue> : IPair<TKey, TValue>
    {
        [SerializeField] private TKey _key;
        [SerializeField] private TValue _value;

        public TKey Key { get => _key; set => _key = value; }
        public TValue Value { get => _value; set => _value = value; }
    }

    /// <summary>
    /// A dictionary that Unity can serialize: its entries are kept as a list of TPair, written
    /// before serialization and read back after it.
    /// </summary>
    [Serializable]
    public class SerializedDictionary<TKey, TValue, TPair> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
        where TPair : Pair<TKey, TValue>, new()
    {
        /// <summary>
        /// This list matches the dictionary only just after a serialization callback; later Add or
        /// Remove calls change the dictionary alone.
        /// </summary>
        [SerializeField] private List<TPair> _pairs = new List<TPair>();

        public SerializedDictionary()
        {
        }

        public SerializedDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }

        public SerializedDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }

        public SerializedDictionary(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// A null comparer makes the base Dictionary use the default comparer for TKey.
        /// </summary>
        public SerializedDictionary(IEnumerable<(TKey, TValue)> enumerable) : this(enumerable, null)
        {
        }

        public SerializedDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer) : base(dictionary, comparer)
        {
        }

        public SerializedDictionary(int capacity, IEqualityComparer<TKey> comparer) : base(capacity, comparer)
        {
        }

        public SerializedDictionary(IEnumerable<(TKey, TValue)> enumerable, IEqualityComparer<TKey> comparer) : base(comparer)
        {
            // Assigning through the indexer makes a repeated key overwrite the earlier one instead
            // of throwing as Add would: (a, 1) then (a, 2) leaves a mapped to 2.
            foreach (var (key, value) in enumerable)
                this[key] = value;
        }

        public void OnBeforeSerialize()
        {
            // Without the clear, pairs from an earlier serialization would remain next to the new
            // ones.
            _pairs.Clear();
            foreach (var entry in this)
                _pairs.Add(new TPair { Key = entry.Key, Value = entry.Value });
        }

        public void OnAfterDeserialize()
        {
            // Clearing first leaves the dictionary holding only what the list holds.
            Clear();
            // Null pairs and null keys are skipped because a Dictionary rejects a null key. A key
            // that appears twice keeps its last value.
            foreach (var pair in _pairs)
                if (pair != null && pair.Key != null)
                    this[pair.Key] = pair.Value;
        }
    }
}
