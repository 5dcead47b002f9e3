/*
 * A localized-text table asset keyed by Statistic, used by StatisticTextView and
 * StatisticDescriptor.
 */
using Rentetor.Tools.Tables;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [CreateAssetMenu(fileName = "StatisticTextTable.text.table.asset", menuName = Statistic.MenuPath + nameof(StatisticTextTable))]
  public class StatisticTextTable : TextTable<Statistic>
  {
  }
}
