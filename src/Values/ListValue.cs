/*
 * Shared list asset whose stored value is a List<T> that is created lazily on the first read or
 * write. The mutators edit that list in place and then call CallOnValueChanged, so listeners hear
 * about every edit even though the list instance stays the same. Get passes each element through
 * PrepareElement, a hook that subclasses can use to set the element up before it is returned.
 * GetAllEntriesNames reads through Get, so every element it names has been prepared. SetItems and
 * ClearItems implement the IListController interface on top of these methods.
 */
using System.Collections.Generic;
using Rentetor.Tools;
using Rentetor.Tools.GUI;

namespace Values
{
    public class ListValue<T> : Value<List<T>>, IListController<T>
    {
        // Properties and indexer -------------------------------------------------------

        public int Count => GetValue.Count;

        /// <summary>
        /// Bounds-safe like Get: an index outside the list yields default instead of throwing.
        /// </summary>
        public T this [int index]
        {
            get => Get(index);
        }

        public T Get(int index)
        {
            List<T> list = GetValue;

            if (list == null || index < 0 || index >= list.Count) 
                return default;

            PrepareElement(list[index]);

            // The range is checked again after the hook, so an element that PrepareElement removed
            // yields default rather than throwing.
            if (list == null || index < 0 || index >= list.Count) 
                return default;

            return list[index];
        }

        // Override ---------------------------------------------------------------------

        public override List<T> GetValue
        {
            get
            {
                // Reading creates an empty list with capacity 10, so GetValue never returns null
                // and Count on a fresh asset is 0. The writers below create theirs with capacity
                // 100.
                _value ??= new List<T>(10);
                return _value;
            }
        }

        // List methods -----------------------------------------------------------------

        public virtual void Add(T element)
        {
            _value ??= new List<T>(100);
            _value.Add(element);

            // Notifies once per added element. AddRange adds many elements with a single
            // notification.
            CallOnValueChanged();
        }

        public virtual void AddRange(List<T> elements)
        {
            _value ??= new List<T>(100);
            _value.AddRange(elements);

            CallOnValueChanged();
        }

        public virtual void AddRangeNotNullNoDuplicate(List<T> elements)
        {
            _value ??= new List<T>(100);
            _value.AddRangeNotNullNoDuplicate(elements);

            CallOnValueChanged();
        }

        public void ReplaceIfNotIdentical(List<T> elements)
        {
            _value ??= new List<T>(100);

            // Notifies only when Identical reports a difference, so replacing the contents with an
            // equal list raises no event.
            if (!_value.Identical(elements))
            {
                _value.Synchronize(elements);
                CallOnValueChanged();
            }
        }

        public virtual bool Remove(T element)
        {
            // Notifies only when an element was actually removed. A missing list or a missing
            // element returns false without notifying.
            if (_value?.Remove(element) == true)
            {
                CallOnValueChanged();
                return true;
            }

            return false;
        }

        public virtual void RemoveAt(int index)
        {
            // Notifies even when no list exists yet. List.RemoveAt throws
            // ArgumentOutOfRangeException for a bad index, and then no notification is sent.
            _value?.RemoveAt(index);
            CallOnValueChanged();
        }

        public bool Contains(T element)
        {
            return _value != null && _value.Contains(element);
        }

        public void Clear()
        {
            _value?.Clear();
            // Notifies even when the list was already empty or did not exist.
            CallOnValueChanged();
        }

        // Interaction specific --------------------------------------------------------

        public List<string> GetAllEntriesNames()
        {
            int count = Count;
            List<string> list = new List<string>(count);

            for (int i = 0; i < count; i++)
            {
                T entry = Get(i);
                // Calling ToString on a null element throws, so entries must be non-null for this
                // method.
                string name = entry.ToString();
                list.Add(name);
            }

            return list;
        }

        public void SetItems(List<T> items)
        {
            // Delegates to SafeSynchronize, which skips the update when the contents already match
            // in order.
            this.SafeSynchronize(items);
        }

        public void ClearItems()
        {
            Clear();
        }

        // Others -----------------------------------------------------------------------

        protected virtual void PrepareElement(T element)
        {
        }
    }
}
