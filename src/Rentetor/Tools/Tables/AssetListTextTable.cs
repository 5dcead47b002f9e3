/*
 * Text table whose editor entries come from the serialized _include list. The list is first copied
 * into a pooled hash set, so each distinct item is cast to STextTableEntry and yielded once.
 */
using System.Collections.Generic;
using Rentetor.Tools.Tables;
using Sirenix.Utilities;
using UnityEngine;

namespace Rentetor.Tools.Tables
{
    public class AssetListTextTable<T> : TextTable<T>
    {


        [SerializeField]
        private List<T> _include = new List<T>();

        /// <summary>
        /// Passes a pooled copy of the table's keys to _include.Synchronize, and the copy goes back
        /// to the pool when the using block ends.
        /// </summary>
        private void FillIncludeWithKeys()
        {
            using (Keys.Pool(out var collection))
            {
                _include.Synchronize(collection);
            }
        }

        protected override IEnumerable<STextTableEntry> EditorEntriesToFill()
        {
            using (_include.PoolHash(out var collection))
            {
                foreach (var element in collection)
                {
                    yield return (STextTableEntry)element;
                }
            }
        }

    }
}
