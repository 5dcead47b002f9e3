/*
 * A pooled holder of one reusable equality predicate. Pool takes an instance from StaticPooler,
 * stores the item and returns the predicate, which compares its argument with that item using the
 * default EqualityComparer. The predicate reads Item each time it runs, so it belongs to the
 * caller only until Free or Dispose hands the instance back.
 */
using System;
using System.Collections.Generic;

namespace Rentetor.Tools
{
	public class PoolableComparer<T> : IPoolable, IPoolable<Predicate<T>>, System.IDisposable
	{
		public static readonly EqualityComparer<T> Default = EqualityComparer<T>.Default;

		private readonly Predicate<T> predicate;

		public T Item { get; private set; }

		public Predicate<T> GetElement() => predicate;

		public void Prepare() => Item = default;

		public void ResetElement() => Item = default;

		public void Free() => StaticPooler<PoolableComparer<T>>.Free(this);

		public void Dispose() => Free();

		/// <summary>
		/// The delegate is built once per instance, so Pool hands out a stored predicate rather
		/// than creating a new one.
		/// </summary>
		public PoolableComparer() => predicate = item => ComparePredicate(item);

		private bool ComparePredicate(T item)
		{
			return Default.Equals(Item, item);
		}

		public static PoolableComparer<T> Pool(T item, out Predicate<T> equals)
		{
			var pooled = StaticPooler<PoolableComparer<T>>.Get();
			pooled.Item = item;
			equals = pooled.predicate;
			return pooled;
		}
	}
}
