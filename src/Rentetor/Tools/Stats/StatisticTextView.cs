/*
 * A statistic UI element that looks up the statistic's localized text in a table and writes it to
 * a localized string target. A null statistic writes null.
 */
using Rentetor.Tools.Localization;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [AddComponentMenu(Statistic.MenuPath + nameof(StatisticTextView))]
  internal class StatisticTextView : StatisticUiElement
  {
    [SerializeField] private StatisticTextTable _table;
    [SerializeField] private LocalizeStringValueTarget _target;

    protected override void SetUp(Statistic value)
    {
      if (value.IsNull())
      {
        _target.SafeSetValue(null);
        return;
      }

      // The lookup result is not checked, so on a miss the out value is passed on as it is.
      _table.TryGetValue(value, out LocalizedStringHandler text);

      _target.SafeSetValue(text);
    }
  }
}
