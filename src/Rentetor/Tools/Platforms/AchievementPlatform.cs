/*
 * Exposes achievement unlocking as an enumerator and hands the actual work to each concrete
 * platform subclass.
 */
using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.Platforms
{
  public abstract class AchievementPlatform : RentetorScriptableObject
  {
    public IEnumerator UnlockAchievement(IUniqueId uniqueId) => PerformUnlockAchievement(uniqueId);

    protected abstract IEnumerator PerformUnlockAchievement(IUniqueId uniqueId);
  }
}
