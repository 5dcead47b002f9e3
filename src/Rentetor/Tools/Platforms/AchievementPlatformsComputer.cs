/*
 * Achievement platform that forwards each unlock to its child platforms, one after another when
 * _sequential is set, otherwise all at once. With _blockFlow the caller gets the unlock routine
 * itself to run. Otherwise one routine runs at a time, and ids that arrive while it runs are
 * queued. The running routine then processes them one by one after its current id.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.Platforms
{
    [CreateAssetMenu(fileName = nameof(AchievementPlatformsComputer) + ".asset",
        menuName = "Rentetor/Platform/" + nameof(AchievementPlatformsComputer))]
    public class AchievementPlatformsComputer : AchievementPlatform
    {
        [SerializeField] bool _blockFlow;
        [SerializeField] bool _sequential;
        [SerializeField] List<AchievementPlatform> _platforms;

        WaitForRentetorCoroutine _routine;
        Queue<IUniqueId> _queue;
        private Queue<IUniqueId> Queue => _queue ??= new();

        protected override IEnumerator PerformUnlockAchievement(IUniqueId uniqueId)
        {
            if (_blockFlow)
                return UnlockAchievementOnEachPlatforms(uniqueId);

            // A queued request gets back the routine already running, so waiting on it waits for
            // the queued id as well.
            if (_routine.IsNullOrStopped())
                return _routine = UnlockAchievementOnEachPlatforms(uniqueId).StartAndWait();

            Queue.Enqueue(uniqueId);
            return _routine;
        }

        IEnumerator UnlockAchievementOnEachPlatforms(IUniqueId uniqueId)
        {
            // The pooled list is returned when the using block ends, after all parallel routines
            // have been awaited.
            using (var _ = PoolableList<WaitForRentetorCoroutine>.Pool(out var runningRoutines))
            {
                foreach (var platform in _platforms)
                {
                    if (platform.IsNull())
                        continue;

                    if (_sequential)
                        yield return platform.UnlockAchievement(uniqueId);
                    else
                        platform.UnlockAchievement(uniqueId).StartAndAddRoutine(runningRoutines);
                }

                // In sequential mode the list stays empty, because each platform was already
                // awaited inside the loop.
                yield return runningRoutines.WaitForRoutines();
            }

            // Takes one queued id and recurses, which repeats until the queue is empty.
            if (_queue != null && _queue.TryDequeue(out uniqueId))
                yield return UnlockAchievementOnEachPlatforms(uniqueId);
        }
    }
}
