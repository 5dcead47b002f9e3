/*
 * Selectable UI specialized for statistics, their references and statistic UI elements.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticUI))]
  public class StatisticUI : SelectableUI<Statistic, StatisticReference, StatisticUiElement>
  {
  }
}
