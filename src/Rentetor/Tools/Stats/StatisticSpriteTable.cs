/*
 * A sprite table asset keyed by Statistic, which StatisticSpriteView reads to pick each
 * statistic's sprite.
 */
using Rentetor.Tools.Tables.Generic;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [CreateAssetMenu(fileName = "StatisticSpriteTable.sprite.table.asset", menuName = Statistic.MenuPath + nameof(StatisticSpriteTable))]
  public class StatisticSpriteTable : SpriteTable<Statistic>
  {
  }
}
