/*
 * A statistic UI element that passes the statistic being set up to a link trigger as its context.
 */
using Rentetor.Tools.GUI.Popups;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticPopupTriggerView))]
  internal class StatisticPopupTriggerView : StatisticUiElement
  {
    [SerializeField] private LinkTrigger _trigger;

    protected override void SetUp(Statistic value)
    {
      _trigger.Safe()?.SetContext(value);
    }
  }
}
