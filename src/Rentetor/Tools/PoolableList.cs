/*
 * Wraps a List so it can be reused through StaticPooler. Pool takes a wrapper from the shared
 * pool, which calls Prepare, exposes its list and can copy a source into it. Free or Dispose sends
 * the wrapper back, where the pool's reset clears the list but keeps the same List object for the
 * next user.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools
{
    public class PoolableList<T> : IPoolable, IPoolable<List<T>>, System.IDisposable
    {
        public List<T> List { get; private set; } = null;

        public List<T> GetElement()
        {
            return List;
        }

        public void Prepare()
        {
            // Allocated once per wrapper and reused afterwards.
            List = List ?? new List<T>(10);
        }

        public void ResetElement()
        {
            List.Clear();
        }

        public void Free()
        {
            StaticPooler<PoolableList<T>>.Free(this);
        }

        public void Dispose()
        {
            Free();
        }

        public static PoolableList<T> Pool()
        {
            return Pool(out _);
        }

        public static PoolableList<T> Pool(out List<T> items)
        {
            var poolable = StaticPooler<PoolableList<T>>.Get();
            items = poolable.List;
            return poolable;
        }

        public static PoolableList<T> Pool(IEnumerable<T> source)
        {
            return Pool(source, out _);
        }

        public static PoolableList<T> Pool(IEnumerable<T> source, out List<T> items)
        {
            var poolable = Pool(out items);
            items.AddRange(source.Safe());
            return poolable;
        }
    }
}
