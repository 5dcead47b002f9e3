/*
 * Keeps one static pool of List<T> for each element type T, backed by UnityObjectPool, with Clear
 * passed to the pool as its callback for emptying lists.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace Rentetor.Tools.Pool {
    public static class UnityListPool<T> {
        private static readonly UnityObjectPool<List<T>> s_ListPool =
            new UnityObjectPool<List<T>>(null, Clear);

        private static void Clear(List<T> l)
            => l.Clear();

        public static List<T> Get() {
            return s_ListPool.Get();
        }

        public static void Release(List<T> toRelease) {
            s_ListPool.Release(toRelease);
        }
    }
}
