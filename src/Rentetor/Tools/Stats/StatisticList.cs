/*
 * A list-value asset of statistics, which StatisticListController reads as its data source.
 */
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [CreateAssetMenu(fileName = "Statistic.list.asset", menuName = Statistic.MenuPath + nameof(StatisticList))]
  public class StatisticList : Values.ListValue<Statistic>
  {
  }
}
