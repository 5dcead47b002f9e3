/*
 * ScriptableObject stat stores that map a key to a per-statistic integer table, notify listeners
 * after each change and persist their entries as JSON. Writes through AddStat, SetStat and
 * AccumulateStats are passed on to an optional chained table of the same key type, so the chain
 * gains the same amounts. The abstract base lets callers such as flow processors merge and clear
 * tables without knowing the key type, reading the nested entries through Entries.
 */
using System;
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  public abstract class AIntStatTableAsset : RentetorScriptableObject, ILockableUpdateable
  {
    protected internal abstract StatisticTable<string, IntStatTable> Entries { get; }
    
    private Action _onUpdateCallback;
    
    public void RegisterUpdateCallback(Action callback, bool toggle)
    {
      if(toggle)
        _onUpdateCallback += callback;
      else
        _onUpdateCallback -= callback;
    }
    
    public void CallUpdateCallback()
    {
      // Routes through the TryCallUpdateCallbackOrDelay extension instead of invoking listeners
      // directly. The explicit ILockableUpdateable method below is the one that raises
      // _onUpdateCallback.
      this.TryCallUpdateCallbackOrDelay();
    }

    void ILockableUpdateable.CallUpdateCallback()
    {
      _onUpdateCallback?.Invoke();
    }

    public abstract void AccumulateStats(AIntStatTableAsset table);
    public abstract void Clear();
  }

  public abstract class SaveableIntStatTableAsset<TKey> : AIntStatTableAsset, ISaveable where TKey: IUniqueId
  {
    [Serializable]
    private class StatsTable : SerializedNestedIdIntegerStatisticTable<TKey, IntStatTable, Statistic>
    {
      public StatsTable() : this(null)
      {
      }

      public StatsTable(StatisticTable<string, IntStatTable> table) : base(table)
      {
      }
    }
    
    [SerializeField] protected SaveableIntStatTableAsset<TKey> _chainTable;
    [SerializeField] private StatsTable _entries;

    public bool TryGetStat(TKey key, Statistic stat, out int value)
    {
      value = 0;
      // Returns false with value 0 when the statistic is null, no entries exist yet, or the key or
      // stat has no row.
      return stat.IsNotNull() && _entries != null && _entries.TryGetValue(key, out IntStatTable table) && table.TryGetValue(stat, out value);
    }

    /// <summary>
    /// A null stat stores nothing and returns baseValue + value; for example, a base of 10 and a
    /// value of 3 give 13.
    /// </summary>
    public int AddStat(TKey key, Statistic stat, int value, int baseValue = 0)
    {
      if (stat.IsNull())
      {
        return baseValue + value;
      }

      _entries ??= new StatsTable();

      if(!_entries.TryGetValue(key, out IntStatTable table))
      {
        table = new IntStatTable();
        _entries.Add(key, table);
      }

      int newValue = table.AccumulateStat(stat, value, baseValue);

      // A result equal to baseValue removes the row, so only stats that differ from their base are
      // kept and serialized.
      if(newValue == baseValue)
        table.Remove(stat);
      
      CallUpdateCallback();
      // The chain receives the same delta and baseValue and accumulates on its own; its return
      // value is ignored.
      SaveableIntStatTableAsset<TKey> newChainTable = _chainTable.Safe<SaveableIntStatTableAsset<TKey>>();
      if (newChainTable != null)
      {
        newChainTable.AddStat(key, stat, value, baseValue);
      }

      return newValue;
    }
    
    public void SetStat(TKey key, Statistic stat, int value, int baseValue = 0)
    {
      if (stat.IsNull())
        return;
      
      _entries ??= new StatsTable();

      if(!_entries.TryGetValue(key, out IntStatTable table))
      {
        table = new IntStatTable();
        _entries[key] = table;
      }

      // A missing row counts as baseValue, so the delta sent down the chain is measured from the
      // base.
      if(!table.TryGetValue(stat, out int oldValue))
        oldValue = baseValue;

      // Setting a stat to baseValue deletes its row, which matches AddStat's rule.
      if (value == baseValue)
        table.Remove(stat);
      else
        table[stat] = value;
      
      CallUpdateCallback();

      if (_chainTable.IsNull())
      {
        return;
      }
      
      // The chain is updated by the difference and not overwritten: an old value of 4 and a new
      // value of 10 send +6.
      int diff = value - oldValue;
      _chainTable.AddStat(key, stat, diff, baseValue);
    }

    protected internal override StatisticTable<string, IntStatTable> Entries => _entries;

    public override void AccumulateStats(AIntStatTableAsset table)
    {
      var newEntries = table.Safe()?.Entries;
      // A null or empty source does nothing and fires no callback.
      if(newEntries.IsNullOrEmpty())
        return;

      // With no entries yet, the source's entries seed a new table through the constructor, which
      // accumulates them.
      if (_entries == null)
        _entries = new StatsTable(newEntries);
      else
        _entries.AccumulateStat(newEntries);
      
      CallUpdateCallback();
      // The chain is given the original source table, not this one, so it gains the same amounts.
      _chainTable.Safe()?.AccumulateStats(table);
    }

    public override void Clear()
    {
      // Clearing does not reach the chained table.
      _entries?.Clear();
      CallUpdateCallback();
    }

    public string Serialize()
    {
      return JsonUtility.ToJson(_entries);
    }

    public void Deserialize(string json)
    {
      // Replaces all entries and leaves the chain untouched. A null result becomes an empty table,
      // so later reads find no entries.
      _entries = JsonUtility.FromJson<StatsTable>(json);
      _entries ??= new StatsTable();
      CallUpdateCallback();
    }
  }
}
