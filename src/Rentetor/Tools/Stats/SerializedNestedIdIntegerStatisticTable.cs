/*
 * A two-level integer statistic table. Each outer IUniqueId key maps, by its id string, to an
 * inner integer table keyed by id, and the whole is held in a Unity-serializable map from string
 * to table. Accumulation comes from the nested base, which merges an incoming inner table into the
 * stored one entry by entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  public abstract class SerializedNestedIdIntegerStatisticTable<TKey, TTable, TSubKey> :
    SerializedNestedIntegerStatisticTable<TKey, TTable, TSubKey>
    where TKey : IUniqueId
    where TTable : SerializedIdIntegerStatisticTable<TSubKey>, new()
    where TSubKey : IUniqueId
  {
    /// <summary>
    /// Serializable pair and map specializations from string ids to inner tables, mirroring the
    /// flat integer map.
    /// </summary>
    [Serializable]
    private class TablePair : Pair<string, TTable>
    {
    }

    [Serializable]
    private class TableMap : SerializedDictionary<string, TTable, TablePair>
    {
      public TableMap()
      {
      }

      public TableMap(IDictionary<string, TTable> dictionary) : base(dictionary)
      {
      }

      public TableMap(IEqualityComparer<string> comparer) : base(comparer)
      {
      }

      public TableMap(int capacity) : base(capacity)
      {
      }

      public TableMap(IEnumerable<(string, TTable)> enumerable) : base(enumerable)
      {
      }

      public TableMap(IDictionary<string, TTable> dictionary, IEqualityComparer<string> comparer) : base(dictionary,
        comparer)
      {
      }

      public TableMap(int capacity, IEqualityComparer<string> comparer) : base(capacity, comparer)
      {
      }

      public TableMap(IEnumerable<(string, TTable)> enumerable, IEqualityComparer<string> comparer) : base(enumerable,
        comparer)
      {
      }
    }

    /// <summary>
    /// Created lazily by Table, so a new or deserialized instance without entries still has
    /// storage.
    /// </summary>
    [SerializeField] private TableMap _entries;

    protected SerializedNestedIdIntegerStatisticTable(StatisticTable<string, TTable> table) : base(table)
    {
    }

    protected override IDictionary<string, TTable> Table => _entries ??= new TableMap();

    /// <summary>
    /// Follows the same id rule as the flat id table: a null key or a null UniqueId maps to an
    /// empty id.
    /// </summary>
    protected override string GetId(TKey key)
    {
      return key?.UniqueId ?? string.Empty;
    }
  }
}
