/*
 * A UI controller item closed over statistic types; StatisticListController pools it.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticControllerItem))]
  public class StatisticControllerItem : UIControllerItem<Statistic, StatisticReference, StatisticUiElement, StatisticUI>
  {
  }
}
