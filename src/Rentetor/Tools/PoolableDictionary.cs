/*
 * Wraps a Dictionary so it can be reused through StaticPooler. Pool takes a wrapper from the
 * shared pool, which calls Prepare, hands out its dictionary and can copy a source into it. Free
 * or Dispose sends the wrapper back, and the pool's reset clears the contents while keeping the
 * same Dictionary object for the next user, so callers must stop using the dictionary once the
 * wrapper is freed.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools
{
    public class PoolableDictionary<TKey, TValue> : IPoolable, IPoolable<Dictionary<TKey, TValue>>, System.IDisposable
    {
        public Dictionary<TKey, TValue> Dictionary { get; private set; } = null;

        public Dictionary<TKey, TValue> GetElement()
        {
            return Dictionary;
        }

        public void Prepare()
        {
            // Created only once per wrapper, with room for 10 entries, and reused on every later
            // Get.
            Dictionary = Dictionary ?? new Dictionary<TKey, TValue>(10);
        }

        public void ResetElement()
        {
            Dictionary.Clear();
        }

        public void Free()
        {
            StaticPooler<PoolableDictionary<TKey, TValue>>.Free(this);
        }

        public void Dispose()
        {
            Free();
        }

        public static PoolableDictionary<TKey, TValue> Pool()
        {
            return Pool(out _);
        }

        public static PoolableDictionary<TKey, TValue> Pool(out Dictionary<TKey, TValue> item)
        {
            var poolable = StaticPooler<PoolableDictionary<TKey, TValue>>.Get();
            item = poolable.Dictionary;
            return poolable;
        }

        public static PoolableDictionary<TKey, TValue> Pool(IDictionary<TKey, TValue> source)
        {
            return Pool(source, out _);
        }

        public static PoolableDictionary<TKey, TValue> Pool(IDictionary<TKey, TValue> source, out Dictionary<TKey, TValue> dico)
        {
            var poolable = Pool(out dico);
            foreach (var o in source.Safe())
            {
                dico.Add(o.Key, o.Value);
            }
            return poolable;
        }
    }
}
