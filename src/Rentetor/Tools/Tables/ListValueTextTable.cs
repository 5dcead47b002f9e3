/*
 * Text table whose editor fill candidates are gathered into a pooled hash set together with every
 * item of the referenced lists, so each candidate is yielded once.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.GUI;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using UnityEngine.Serialization;
using Values;

namespace Rentetor.Tools.Tables
{
    public class ListValueTextTable<T, TList> : TextTable<T> where TList : ListValue<T>
    {
        [SerializeField] private List<T> _include = new();
        /// <summary>
        /// FormerlySerializedAs keeps lists saved under _listAsset.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_listAsset")] private List<LazyLoadReference<TList>> _collections;

        private void FillIncludeWithKeys()
        {
            // Brings _include into line with the table's current keys, using a pooled list of
            // them.
            using (Keys.Pool<T>(out List<T> keys)) _include.Synchronize(keys);
        }
        protected override IEnumerable<STextTableEntry> EditorEntriesToFill()
        {
            using (_include.PoolHash(out HashSet<T> toFill))
            {
                foreach (LazyLoadReference<TList> list in _collections) toFill.AddRange(list.Safe().SafeGetValue());
                foreach (T item in toFill) yield return item;
            }
        }
    }
}
