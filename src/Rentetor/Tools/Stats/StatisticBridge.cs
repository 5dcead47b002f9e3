/*
 * Specializes SelectableUIBride for statistics and lists it under the Stats component menu.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticBridge))]
  internal class StatisticBridge : SelectableUIBride<Statistic, StatisticReference, StatisticUiElement, StatisticUI>
  {
  }
}
