/*
 * A statistic UI element that looks up the statistic's sprite in a table and writes it to a sprite
 * target. A null statistic writes null.
 */
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticSpriteView))]
  internal class StatisticSpriteView : StatisticUiElement
  {
    [SerializeField] private StatisticSpriteTable _table;
    [SerializeField] private SpriteTarget _target;

    protected override void SetUp(Statistic value)
    {
      if (value.IsNull())
      {
        _target.SafeSetValue(null);
        return;
      }

      // The lookup result is not checked, so on a miss the out value is written as it is.
      _table.TryGetValue(value, out Sprite sprite);

      _target.SafeSetValue(sprite);
    }
  }
}
