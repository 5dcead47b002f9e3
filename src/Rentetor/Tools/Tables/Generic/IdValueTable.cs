/*
 * Lets a table keyed by IUniqueId objects also be queried by id string, through a lazily built map
 * from each key's UniqueId to the key, which OnTableChange discards.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools.Tables.Generic
{
    public class IdValueTable<TKey, TValue> : ValueTable<TKey, TValue>, IValueProvider<string, TValue> where TKey : IUniqueId
    {
        private Dictionary<string, TKey> _idMaps;
        private Dictionary<string, TKey> IdMaps
        {
            get
            {
                if (_idMaps == null)
                {
                    if (_idMaps == null) _idMaps = new(Count);
                    foreach (TKey key in Keys)
                    {
                        string keyId = key?.UniqueId;
                        // Null keys and empty ids are skipped, and when two keys share an id the
                        // later one in Keys wins.
                        if (!keyId.IsNullOrEmpty()) _idMaps[keyId] = key;
                    }
                }
                return _idMaps;
            }
        }
        public bool TryGetKeyById(string input, out TKey output)
        {
            if (input is null)
            {
                output = default;
                return false;
            }
            return IdMaps.TryGetValue(input, out output);
        }

        public bool TryGetValue(string input, out TValue output)
        {
            // An unknown id leaves key at its default, which for a reference key type sends the
            // lookup to the table's fallback.
            TryGetKeyById(input, out TKey key);
            return TryGetValue(key, out output);
        }

        protected override void OnTableChange()
        {
            base.OnTableChange();
            _idMaps = null;
        }
    }
}
