/*
 * The abstract base for statistic UI elements that react when a statistic is set up.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticUiElement))]
  public abstract class StatisticUiElement : SelectableUiElement<Statistic>
  {
  }
}
