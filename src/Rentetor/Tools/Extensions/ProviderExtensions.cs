/*
 * Takes a poolable wrapper from StaticPooler, hands out the collection it wraps through the out
 * parameter, and lets the provider fill that collection. The caller gets back both the wrapper and
 * the collection. The two short overloads fix the collection type to List or HashSet so callers
 * don't spell out four type arguments.
 */
using Rentetor.Tools;
using Rentetor.Tools.Tables;
using System.Collections.Generic;

namespace Rentetor.Tools.Extensions
{
    public static class ProviderExtensions
    {
        public static TPoolable Pool<T, TCollection, TProvider, TPoolable>(this TProvider source, out TCollection collection) where TCollection : ICollection<T> where TProvider : IProvider<T> where TPoolable : IPoolable, IPoolable<TCollection>, new()
        {
            TPoolable poolable = StaticPooler<TPoolable>.Get();
            collection = poolable.GetElement();
            // A null source skips Fill, so the caller still gets the pooled collection, just not
            // filled by a provider.
            source?.Fill(collection);

            return poolable;
        }

        public static PoolableList<T> Pool<T, TProvider>(this TProvider source, out List<T> collection) where TProvider : IProvider<T> => source.Pool<T, List<T>, TProvider, PoolableList<T>>(out collection);
        public static PoolableHashSet<T> Pool<T, TProvider>(this TProvider source, out HashSet<T> collection) where TProvider : IProvider<T> => source.Pool<T, HashSet<T>, TProvider, PoolableHashSet<T>>(out collection);
    }
}
