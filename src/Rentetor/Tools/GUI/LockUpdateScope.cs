/*
 * Defers update callbacks on ILockableUpdateable objects while one or more scopes hold them
 * locked. A static dictionary counts nested locks per object, and a static set records objects
 * whose update was requested while locked; every scope shares both. LockUpdate takes a scope from
 * StaticPooler and raises the count. TryCallUpdateCallback either calls the update at once or
 * marks it pending, and UnLock lowers the count and runs a pending update when the last lock goes.
 * Dispose unlocks and returns the scope to the pool, which suits a using block.
 */
using System;
using System.Collections.Generic;
using Rentetor.Attributes;

namespace Rentetor.Tools.GUI
{
    public class LockUpdateScope : IDisposable, IPoolable
    {
        private static Dictionary<ILockableUpdateable, int> LockedResources    => _lockedResources ??= new Dictionary<ILockableUpdateable, int>(100);
        private static HashSet<ILockableUpdateable>         NeedUpdateResources => _needUpdateResources ??= new HashSet<ILockableUpdateable>();

        private static Dictionary<ILockableUpdateable, int> _lockedResources     = null;
        private static HashSet<ILockableUpdateable>         _needUpdateResources = null;

        public static bool TryCallUpdateCallback(ILockableUpdateable lockable)
        {
            if (lockable == null)
                return false;

            if (LockedResources.ContainsKey(lockable))
            {
                NeedUpdateResources.Add(lockable);
                return false;
            }

            lockable.CallUpdateCallback();
            return true;
        }

        private bool CallUpdateOnDispose { get; set; }

        public ILockableUpdateable Locked  { get; private set; }

        public static LockUpdateScope LockUpdate(ILockableUpdateable lockable, bool callUpdateOnDipose = true)
        {
            if (lockable == null)
                return null;

            LockUpdateScope lockUpdate     = StaticPooler<LockUpdateScope>.Get();
            lockUpdate.Locked              = lockable;
            lockUpdate.CallUpdateOnDispose = callUpdateOnDipose;

            Dictionary<ILockableUpdateable, int> lockedResources = LockedResources;

            // Nested locks stack; e.g. two LockUpdate calls on the same object leave a count of 2.
            if (lockedResources.TryGetValue(lockable, out int count))
            {
                lockedResources[lockable] = count + 1;
                return lockUpdate;
            }

            lockedResources[lockable] = 1;
            return lockUpdate;
        }

        public void UnLock()
        {
            if (Locked == null)
                return;

            Dictionary<ILockableUpdateable, int> lockedResources = LockedResources;

            if (lockedResources.TryGetValue(Locked, out int count))
            {
                // Only releasing the last lock can fire the deferred update; e.g. with a count of
                // 2 the first UnLock just stores 1.
                if (count <= 1)
                {
                    lockedResources.Remove(Locked);

                    HashSet<ILockableUpdateable> needUpdateResources = NeedUpdateResources;

                    if (needUpdateResources.Contains(Locked))
                    {
                        needUpdateResources.Remove(Locked);

                        // The pending mark is cleared even when this scope skips the call, so a
                        // scope taken with callUpdateOnDipose false drops the deferred update.
                        if (CallUpdateOnDispose)
                            Locked.CallUpdateCallback();
                    }
                }
                else
                {
                    lockedResources[Locked] = count - 1;
                }
            }

            // Clearing Locked makes a second UnLock or Dispose leave the counts untouched.
            Locked = null;
        }

        public void Prepare() { }

        public void ResetElement()
        {
            // Only the flag needs resetting here, because UnLock already clears Locked.
            CallUpdateOnDispose = false;
        }

        public void Dispose()
        {
            UnLock();
            StaticPooler.Free(this);
        }
    }
}
