/*
 * An integer statistic table stored in a Unity-serializable map from string to int, where
 * accumulating two values means adding them. Subclasses supply the conversion from key to id
 * string. This layer supplies the storage and the addition rule that the string-keyed base uses
 * when merging.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  public abstract class SerializedIntegerStatisticTable<TKey> : SerializedStatisticTable<TKey, int>
  {
    /// <summary>
    /// The concrete pair and map subclasses give the serialized field closed types to store.
    /// </summary>
    [Serializable]
    private class StatIntPair : Pair<string, int>
    {
    }

    [Serializable]
    private class StatIntMap : SerializedDictionary<string, int, StatIntPair>
    {
      public StatIntMap()
      {
      }

      public StatIntMap(IDictionary<string, int> dictionary) : base(dictionary)
      {
      }

      public StatIntMap(IEqualityComparer<string> comparer) : base(comparer)
      {
      }

      public StatIntMap(int capacity) : base(capacity)
      {
      }

      public StatIntMap(IEnumerable<(string, int)> enumerable) : base(enumerable)
      {
      }

      public StatIntMap(IDictionary<string, int> dictionary, IEqualityComparer<string> comparer) : base(dictionary,
        comparer)
      {
      }

      public StatIntMap(int capacity, IEqualityComparer<string> comparer) : base(capacity, comparer)
      {
      }

      public StatIntMap(IEnumerable<(string, int)> enumerable, IEqualityComparer<string> comparer) : base(enumerable,
        comparer)
      {
      }
    }

    /// <summary>
    /// Left null until first accessed. Table creates it lazily, so an instance that was built or
    /// deserialized without entries still has storage.
    /// </summary>
    [SerializeField] private StatIntMap _entries;
    
    protected SerializedIntegerStatisticTable(StatisticTable<string, int> table) : base(table)
    {
    }
    
    protected override IDictionary<string, int> Table => _entries ??= new StatIntMap();
    /// <summary>
    /// Uses plain addition, so in the default unchecked context a total past int.MaxValue wraps to
    /// a negative value.
    /// </summary>
    protected override int AccumulateStat(int baseValue, int value)
    {
      return baseValue + value;
    }
  }
}
