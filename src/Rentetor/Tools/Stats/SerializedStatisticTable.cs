/*
 * Adapts a string-keyed StatisticTable to typed keys. Each typed lookup, write and removal
 * converts the key to its id through GetId and forwards to the string-keyed base. Typed copying,
 * key listing and enumeration throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rentetor.Tools.Stats
{
  public abstract class SerializedStatisticTable<TKey, TValue> : StatisticTable<string, TValue>, IDictionary<TKey, TValue>
  {
    protected SerializedStatisticTable(StatisticTable<string, TValue> table)
    {
      // A non-empty source is merged in through AccumulateStat, so construction adds its values
      // into this table's own storage.
      if(table.IsNullOrEmpty())
        return;
      AccumulateStat(table);
    }
    
    protected abstract string GetId(TKey key);
    
    public new TValue AccumulateStat(TKey key, TValue value, TValue baseValue = default)
    {
      return base.AccumulateStat(GetId(key), value, baseValue);
    }
    
    public new TValue this[TKey key]
    {
      get { return base[GetId(key)]; }
      set { base[GetId(key)] = value; }
    }
    
    public void Add(TKey key, TValue value)
    {
      // Overwrites an existing entry instead of throwing on a duplicate key, unlike
      // Dictionary.Add.
      this[key] = value;
    }

    public void Add(KeyValuePair<TKey, TValue> item)
    {
      this[item.Key] = item.Value;
    }

    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
      // The key is converted to its id before comparing, so two keys with the same id count as the
      // same entry.
      return base.Contains(ConvertStringValuePair(item));
    }

    public bool ContainsKey(TKey key)
    {
      return base.ContainsKey(GetId(key));
    }

    public new bool Remove(TKey key)
    {
      return base.Remove(GetId(key));
    }

    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
      return base.Remove(ConvertStringValuePair(item));
    }
    
    public new bool TryGetValue(TKey key, out TValue value)
    {
      return base.TryGetValue(GetId(key), out value);
    }

    void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
      throw new NotSupportedException();
    }

    ICollection<TKey> IDictionary<TKey, TValue>.Keys => throw new NotSupportedException();

    IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
    {
      throw new NotSupportedException();
    }

    private KeyValuePair<string, TValue> ConvertStringValuePair(KeyValuePair<TKey, TValue> item)
    {
      return new KeyValuePair<string, TValue>(GetId(item.Key), item.Value);
    }
  }
}
