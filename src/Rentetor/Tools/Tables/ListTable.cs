/*
 * Table whose values are collections, with Fill copying a key's items into a caller's collection.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.Generic;
using UnityEngine;
using Values;

namespace Rentetor.Tools.Tables
{
    public abstract class ListTable<TKey, TCollection, TValue> : ValueTable<TKey, TCollection> where TCollection : ICollection<TValue>
    {
        [SerializeField] private bool _alwaysIncludeDefault = false;
        public void Fill<T>(TKey key, T collection) where T : ICollection<TValue>
        {
            // With _alwaysIncludeDefault on, the fallback's items are added first and then the
            // key's own, so an item in both appears twice in a list; nothing already in the target
            // is removed.
            if (_alwaysIncludeDefault && TryGetFallBack(key, out TCollection defaultValue)) Fill(defaultValue, collection);
            if (Dictionary.TryGetValue(key, out TCollection source)) Fill(source, collection);
        }

        private void Fill<T>(TCollection source, T collection) where T : ICollection<TValue>
        {
            // A null or empty source adds nothing.
            if (source.IsNullOrEmpty()) return;
            using IEnumerator<TValue> enumerator = source.GetEnumerator();
            while (enumerator.MoveNext())
            {
                TValue item = enumerator.Current;
                collection.Add(item);
            }
        }
    }
}
