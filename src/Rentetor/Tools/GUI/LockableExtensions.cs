/*
 * Extension methods that let any ILockableUpdateable type open a lock scope, which calls a
 * deferred update on dispose, or request an update through LockUpdateScope.
 */
namespace Rentetor.Tools.GUI
{
    public static class LockableExtensions
    {
        public static LockUpdateScope LockUpdate<TLockableUpdateable>(this TLockableUpdateable lockable) where TLockableUpdateable : ILockableUpdateable
                                                                                                                                       => LockUpdateScope.LockUpdate(lockable);

        /// <summary>
        /// Returns false both for null and when the update was deferred because the object is
        /// locked.
        /// </summary>
        public static bool            TryCallUpdateCallbackOrDelay<TLockableUpdateable>(this TLockableUpdateable lockable) where TLockableUpdateable : ILockableUpdateable
                                                                                                                                                      => LockUpdateScope.TryCallUpdateCallback(lockable);
    }
}
