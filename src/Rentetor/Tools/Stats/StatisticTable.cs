using System;
using System.Collections;
using System.Collections.Generic;

namespace Rentetor.Tools.Stats
{
  /// <summary>
  /// A dictionary of statistics over the Table a subclass stores, where accumulating a value
  /// combines it with the value already there (or with a base value when the key is new).
  /// </summary>
  [Serializable]
  public abstract class StatisticTable<TKey, TValue> : IDictionary<TKey, TValue>
  {
    protected abstract IDictionary<TKey, TValue> Table { get; }

    protected abstract TValue AccumulateStat(TValue baseValue, TValue value);

    public TValue AccumulateStat(TKey key, TValue value, TValue baseValue = default)
    {
      var result = AccumulateStat(Table.TryGetValue(key, out var current) ? current : baseValue, value);
      Table[key] = result;
      return result;
    }

    /// <summary>
    /// Accumulates every entry of the other table into this one.
    /// </summary>
    public void AccumulateStat(StatisticTable<TKey, TValue> other)
    {
      foreach (var pair in other)
        AccumulateStat(pair.Key, pair.Value);
    }

    public TValue this[TKey key]
    {
      get => Table[key];
      set => Table[key] = value;
    }

    public ICollection<TKey> Keys => Table.Keys;

    public ICollection<TValue> Values => Table.Values;

    public int Count => Table.Count;

    public bool IsReadOnly => false;

    public void Add(TKey key, TValue value) => Table.Add(key, value);

    public void Add(KeyValuePair<TKey, TValue> item) => Table.Add(item);

    public void Clear() => Table.Clear();

    public bool Contains(KeyValuePair<TKey, TValue> item) => Table.Contains(item);

    public bool ContainsKey(TKey key) => Table.ContainsKey(key);

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => Table.CopyTo(array, arrayIndex);

    public bool Remove(TKey key) => Table.Remove(key);

    public bool Remove(KeyValuePair<TKey, TValue> item) => Table.Remove(item);

    public bool TryGetValue(TKey key, out TValue value) => Table.TryGetValue(key, out value);

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Table.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
