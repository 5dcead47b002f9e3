/*
 * An integer statistic table that turns each IUniqueId key into its UniqueId string, using an
 * empty id for a null key.
 */
namespace Rentetor.Tools.Stats
{
  public abstract class SerializedIdIntegerStatisticTable<TKey> : SerializedIntegerStatisticTable<TKey> where TKey : IUniqueId
  {
    protected SerializedIdIntegerStatisticTable(StatisticTable<string, int> table) : base(table)
    {
    }

    protected override string GetId(TKey key)
    {
      return key?.UniqueId ?? string.Empty;
    }
  }
}
