/*
 * A statistic table whose values are tables themselves; accumulating merges the incoming table
 * into the stored one.
 */
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  public abstract class SerializedNestedStatisticTable<TKey, TTable, TSubKey, TValue> : SerializedStatisticTable<TKey, TTable>
    where TTable : SerializedStatisticTable<TSubKey, TValue>, new() 
  {
    protected SerializedNestedStatisticTable(StatisticTable<string, TTable> table) : base(table)
    {
    }

    protected override TTable AccumulateStat(TTable baseValue, TTable value)
    {
      // A missing inner table is created, so the first merge for a key has a target.
      baseValue ??= new TTable();
      baseValue.AccumulateStat(value);

      return baseValue;
    }
  }
}
