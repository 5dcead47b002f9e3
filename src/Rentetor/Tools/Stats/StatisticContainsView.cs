/*
 * A statistic UI element that writes to a boolean target whether the statistic being set up
 * appears in its configured list.
 */
using System.Collections.Generic;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticContainsView))]
  internal class StatisticContainsView : StatisticUiElement
  {
    [SerializeField] private List<Statistic> _list;
    [SerializeField] private BoolTarget _contains;

    protected override void SetUp(Statistic value)
    {
      _contains.SafeSetValue(_list.Contains(value));
    }
  }
}
