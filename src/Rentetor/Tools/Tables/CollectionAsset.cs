/*
 * Wraps a subclass-supplied collection as a read-only collection asset that can also copy itself
 * into a caller's collection. With a null backing collection, Contains returns false, Values and
 * the generic enumerator return null, and the non-generic enumerator throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools.Tables
{
	public abstract class CollectionAsset<T> : RentetorScriptableObject, IReadOnlyCollection<T>
	{
		protected abstract ICollection<T> Collection { get; }

		public bool Contains(T value) => Collection?.Contains(value) == true;
		public void Fill<TCollection>(TCollection collection) where TCollection : ICollection<T> => collection.AddRangeNotNullNoDuplicate(Collection);

		public IEnumerator<T> GetEnumerator() => Collection?.GetEnumerator();
		public IEnumerable<T> Values => Collection;
		public int Count => Collection.SafeCount();
		IEnumerator IEnumerable.GetEnumerator() => Collection.GetEnumerator();
	}
}
