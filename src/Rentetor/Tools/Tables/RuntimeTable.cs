using System.Collections.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.Tables
{
    /// <summary>
    /// Base class for a runtime table as a collection of key and value pair.
    /// The goal of this class is to provide a way to have a runtime table that can have items added and removed.
    /// They can be parented to classes that will ultimately take ownership of their lifecycle.
    /// For exemple, adding blessings to a character or adding a modifier to a stat would be reasonable because a character lasts only for the duration of the run
    /// but a static dictionary on a monobehavior would very quickly clog memory with data that should be released any time.
    /// 
    /// It is up to the implementation to manage the runtime lifecycle
    /// </summary>

    public abstract class RuntimeTable<TKey, TValue, TTable> : Reference, IDictionary<TKey, TValue>, IValueProvider<TKey, TValue>, IUpdateableObject
    where TTable : class, IDictionary<TKey, TValue>
    {
        /// <summary>
        /// All reads and writes go to this table. The mutating members below also raise the change
        /// event.
        /// </summary>
        protected abstract TTable Table { get; }
        public TValue this[TKey key]
        {
            get => Table[key];
            // The event fires only after the write succeeds. If a write throws, nothing is
            // announced.
            set { Table[key] = value; InvokeOnChanged(); }
        }

        public ICollection<TKey> Keys => Table.Keys;

        public ICollection<TValue> Values => Table.Values;

        public int Count => Table.Count;

        public bool IsReadOnly => Table.IsReadOnly;

        public void Add(TKey key, TValue value)
        {
            // If Add throws, for example on a duplicate key, no change is announced.
            Table.Add(key, value);
            InvokeOnChanged();
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Table.Add(item);
            InvokeOnChanged();
        }

        public void Clear()
        {
            // The event fires even when the table was already empty.
            Table.Clear();
            InvokeOnChanged();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item) => Table.Contains(item);

        public bool ContainsKey(TKey key) => Table.ContainsKey(key);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => Table.CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Table.GetEnumerator();

        public bool Remove(TKey key)
        {
            // The event fires only when an entry was actually removed.
            if (!Table.Remove(key)) return false;
            InvokeOnChanged();
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            if (!Table.Remove(item)) return false;
            InvokeOnChanged();
            return true;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            // A null key reports "not found" instead of reaching the table, which may reject null
            // keys. The indexer has no such guard.
            if (key is null)
            {
                value = default;
                return false;
            }
            return Table.TryGetValue(key, out value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Table.GetEnumerator();

        /// <summary>
        /// Gives direct access to the underlying table. Changes made through it raise no change
        /// event.
        /// </summary>
        public static explicit operator TTable(RuntimeTable<TKey, TValue, TTable> table) => table.Safe()?.Table;
        /// <summary>
        /// True only when the table holds at least one entry.
        /// </summary>
        public override bool HasValue => !Table.IsNullOrEmpty();
        /// <summary>
        /// Resetting clears the table, so it also raises the change event.
        /// </summary>
        public override void Reset() => Clear();
    }
    /// <summary>
    /// Default variant, backed by a plain Dictionary that is created on first access.
    /// </summary>
    public abstract class RuntimeTable<TKey, TValue> : RuntimeTable<TKey, TValue, Dictionary<TKey, TValue>>
    {
        private Dictionary<TKey, TValue> _entries;
        /// <summary>
        /// Getter for Dictionary<TKey, TValue> is implicitly instanciated as runtime collection because we cannot serialize an interface.
        /// It means once the GetTable is accessed and called by anyone, it is instanciated as a runtime table and will always be accessed afterward,
        /// even if it is empty. This may or may not be considered problematic based on context. 
        /// </summary>
        protected override Dictionary<TKey, TValue> Table => _entries ??= new();
    }
}
