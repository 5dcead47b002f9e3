/*
 * A nested statistic table narrowed to integer leaves, which requires each inner table to be a
 * constructible serialized integer table.
 */
namespace Rentetor.Tools.Stats
{
  public abstract class SerializedNestedIntegerStatisticTable<TKey, TTable, TSubKey> : SerializedNestedStatisticTable<TKey, TTable, TSubKey, int> 
    where TTable : SerializedIntegerStatisticTable<TSubKey>, new()
  {
    protected SerializedNestedIntegerStatisticTable(StatisticTable<string, TTable> table) : base(table)
    {
    }
  }
}
