/*
 * A flat table from Statistic to integer, stored by each statistic's unique id string.
 */
using System;

namespace Rentetor.Tools.Stats
{
  [Serializable]
  public class IntStatTable : SerializedIdIntegerStatisticTable<Statistic>
  {
    public IntStatTable() : this(null)
    {
    }

    public IntStatTable(StatisticTable<string, int> table) : base(table)
    {
    }
  }
}
