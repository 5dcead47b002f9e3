/*
 * A statistic asset whose id is its asset name. Its display name is the localized string when one
 * is set and the asset name otherwise.
 */
using System;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Localization;
using UnityEngine;

namespace Rentetor.Tools.Stats
{
  [CreateAssetMenu(fileName = "Statistic.stats.asset", menuName = MenuPath + nameof(Statistic))]
  public class Statistic : RentetorScriptableObject, IContextualizable, IUpdateable
  {
    internal const string MenuPath = "Rentetor/Stats/";
    [SerializeField] private LocalizedStringHandler _displayName;

    public string UniqueId => name;
    public string DisplayName => !_displayName.IsEmpty ? _displayName.GetLocalizedString(false) : name;
    
    /// <summary>
    /// Registration is ignored, so a statistic never raises update callbacks.
    /// </summary>
    public void RegisterUpdateCallback(Action callback, bool toggle)
    {
    }
  }
}
