// Stand-in for UnityEngine.Pool (Unity core module): the project only imports the namespace; ListPool<T> is the
// one type given, a plain pool of cleared lists.
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public static class ListPool<T>
    {
        private static readonly Stack<List<T>> _free = new Stack<List<T>>();

        public static List<T> Get()
        {
            lock (_free)
            {
                return _free.Count > 0 ? _free.Pop() : new List<T>();
            }
        }

        public static void Release(List<T> toRelease)
        {
            if (toRelease == null)
            {
                return;
            }
            toRelease.Clear();
            lock (_free)
            {
                _free.Push(toRelease);
            }
        }
    }
}
