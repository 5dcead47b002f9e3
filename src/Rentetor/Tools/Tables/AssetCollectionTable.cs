/*
 * Maps keys to collections of Unity objects stored on a scriptable asset, with a serialized
 * default collection as the fallback. Subclasses supply the backing dictionary, and the read-only
 * dictionary members pass straight through to it. TryGetValue and Fill are where the fallback is
 * added. Fill copies the key's collection into a caller's collection, adding the default first
 * when the key is missing or when _alwaysIncludeDefault is set. The Pool overloads rent a pooled
 * set or list, fill it for the key and return the pool handle to the caller.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor;
using Sirenix.Utilities;
using UnityEngine;

namespace Rentetor.Tools.Tables
{
	public abstract class AssetCollectionTable<TKey, TCollection, TAsset> : RentetorScriptableObject, IReadOnlyDictionary<TKey, TCollection>, IEnumerable<KeyValuePair<TKey, TCollection>>, IEnumerable, IReadOnlyCollection<KeyValuePair<TKey, TCollection>>, ICollectionProvider<TKey, TAsset> where TCollection : ICollection<TAsset> where TAsset : Object
	{
		[SerializeField]
		private bool _alwaysIncludeDefault;

		[SerializeField]
		private TCollection _default;

		protected abstract IDictionary<TKey, TCollection> Dictionary { get; }

		public IEnumerable<TKey> Keys => Dictionary.Keys;

		public IEnumerable<TCollection> Values => Dictionary.Values;

		public int Count => Dictionary.Count;

		public TCollection this[TKey key] => Dictionary[key];

		/// <summary>
		/// On a miss this returns the default collection with true, so true does not prove the key
		/// exists; ContainsKey checks only the dictionary.
		/// </summary>
		public bool TryGetValue(TKey key, out TCollection value)
		{
			if (Dictionary.TryGetValue(key, out value))
			{
				return true;
			}
			return this.TryGetFallBack(key, out value);
		}

		public void Fill<T>(TKey key, T collection) where T : ICollection<TAsset>
		{
			// A null key adds nothing at all, not even the default items.
			if (key == null)
			{
				return;
			}
			bool found = this.Dictionary.TryGetValue(key, out var value);
			// The default items go in before the key's own items. For example, with default {A}
			// and key {B} filled into an empty list, the result is [A, B] when
			// _alwaysIncludeDefault is set and [B] when it is not. A missing key gives [A] either
			// way.
			if (this._alwaysIncludeDefault || !found)
			{
				if (this.TryGetFallBack(key, out var fallback))
				{
					this.Fill(fallback, collection);
				}
			}
			if (!found)
			{
				return;
			}
			this.Fill(value, collection);
		}

		public PoolableHashSet<TAsset> Pool(TKey key, out HashSet<TAsset> collection)
		{
			PoolableHashSet<TAsset> result = PoolableHashSet<TAsset>.Pool(out collection);
			this.Fill(key, collection);
			return result;
		}

		public PoolableList<TAsset> Pool(TKey key, out List<TAsset> collection)
		{
			PoolableList<TAsset> result = PoolableList<TAsset>.Pool(out collection);
			this.Fill(key, collection);
			return result;
		}

		/// <summary>
		/// The key is ignored here. A default collection that is null or empty counts as having no
		/// fallback, so the caller gets false. Subclasses can override this to choose a fallback
		/// per key.
		/// </summary>
		protected virtual bool TryGetFallBack(TKey key, out TCollection value)
		{
			value = _default;
			return !ListExtensions.IsNullOrEmpty<TAsset>(value);
		}

		public bool ContainsKey(TKey key)
		{
			return Dictionary.ContainsKey(key);
		}

		public IEnumerator<KeyValuePair<TKey, TCollection>> GetEnumerator()
		{
			return Dictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Dictionary.GetEnumerator();
		}

		/// <summary>
		/// Appends every item of source in its enumeration order, and a null or empty source adds
		/// nothing. A list target keeps duplicates, while a hash set target drops them.
		/// </summary>
		private void Fill<T>(TCollection source, T collection) where T : ICollection<TAsset>
		{
			if (!ListExtensions.IsNullOrEmpty<TAsset>(source))
			{
				using IEnumerator<TAsset> enumerator = source.GetEnumerator();
				while (enumerator.MoveNext())
				{
					TAsset current = enumerator.Current;
					collection.Add(current);
				}
			}
		}
	}
}
