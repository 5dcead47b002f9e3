/*
 * A statistic UI element that writes the statistic's position in a list, plus an offset, to an
 * integer target. A null statistic writes 0.
 */
using System.Collections.Generic;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticIntView))]
  internal class StatisticIntView : StatisticUiElement
  {
    [SerializeField] private List<Statistic> _table;
    [SerializeField] private int _indexOffset;
    [SerializeField] private IntTarget _target;

    protected override void SetUp(Statistic value)
    {
      if (value.IsNull())
      {
        _target.SafeSetValue(0);
        return;
      }

      // A statistic not in the list gets IndexOf's -1, so with an offset of 1 it shows 0 and the
      // first entry shows 1.
      int index = _table.IndexOf(value);
      index += _indexOffset;
      
      _target.SafeSetValue(index);
    }
  }
}
