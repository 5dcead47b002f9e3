/*
 * A pooled holder of a reusable HashSet obtained through StaticPooler. Prepare creates the set
 * only once, ResetElement clears it, and Free or Dispose returns the holder, so callers can wrap
 * it in a using block and must not keep the set afterwards. Some Pool overloads also copy a
 * collection or sequence into the set and skip the copy for null or empty sources.
 */
using System.Collections.Generic;

namespace Rentetor.Tools
{
	public class PoolableHashSet<T> : IPoolable, IPoolable<HashSet<T>>, System.IDisposable
	{
		public HashSet<T> Set { get; private set; }

		public HashSet<T> GetElement() => Set;

		public void Prepare() => Set = Set ?? new HashSet<T>();

		public void ResetElement() => Set.Clear();

		public void Free() => StaticPooler<PoolableHashSet<T>>.Free(this);

		public void Dispose() => Free();

		public static PoolableHashSet<T> Pool()
		{
			return Pool(out _);
		}

		public static PoolableHashSet<T> Pool(out HashSet<T> item)
		{
			var pooled = StaticPooler<PoolableHashSet<T>>.Get();
			item = pooled.Set;
			return pooled;
		}

		public static PoolableHashSet<T> Pool(ICollection<T> source)
		{
			return Pool(source, out _);
		}

		public static PoolableHashSet<T> Pool(ICollection<T> source, out HashSet<T> set)
		{
			var pooled = Pool(out set);

			if (source.IsNullOrEmpty())
			{
				return pooled;
			}

			// HashSet.Add ignores repeats, so a source of 1, 1, 2 leaves two elements.
			foreach (var item in source)
			{
				set.Add(item);
			}

			return pooled;
		}

		public static PoolableHashSet<T> Pool(IEnumerable<T> source, out HashSet<T> set)
		{
			var pooled = Pool(out set);

			if (source.IsNullOrEmpty())
			{
				return pooled;
			}

			foreach (var item in source)
			{
				set.Add(item);
			}

			return pooled;
		}
	}
}
