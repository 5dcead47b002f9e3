/*
 * Builds the text table's editor entries from the values in _include plus the contents of each
 * referenced collection asset, casting each value to STextTableEntry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Tables
{
	public class AssetTextTable<T, TCollection> : TextTable<T> where TCollection : CollectionAsset<T>
	{
		[SerializeField] private List<T> _include = new List<T>();
		[SerializeField] private List<LazyLoadReference<TCollection>> _collections;

		private void FillIncludeWithKeys()
		{
			using (Keys.Pool(out var keys))
			{
				_include.Synchronize(keys);
			}
		}

		protected override IEnumerable<STextTableEntry> EditorEntriesToFill()
		{
			// The pooled set stays held while entries are yielded and is disposed only when
			// enumeration finishes or the enumerator is disposed.
			using (_include.PoolHash(out var values))
			{
				foreach (var col in _collections)
				{
					values.AddRange(col.Safe());
				}

				foreach (var value in values)
				{
					yield return (STextTableEntry)value;
				}
			}
		}
	}
}
