/*
 * A descriptor asset that pairs statistics with a StatisticTextTable and can be created from the
 * Stats menu.
 */
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [CreateAssetMenu(fileName = "StatisticDescriptor", menuName = Statistic.MenuPath + nameof(StatisticDescriptor))]
  public class StatisticDescriptor : ContextualizableDescriptor<Statistic, StatisticTextTable>
  {
  }
}
