/*
 * A reference asset that holds a Statistic and can be created from the Stats menu.
 */
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [CreateAssetMenu(fileName = "Statistic.reference.asset", menuName = Statistic.MenuPath + nameof(StatisticReference))]
  public class StatisticReference : Reference<Statistic>
  {
  }
}
