// Stand-in for UnityEngine.InputSystem.InputControlList<TControl> (Unity's Input System package): a list of
// controls; copies of the struct share the same storage, which Dispose releases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;

namespace UnityEngine.InputSystem
{
    public struct InputControlList<TControl> : IList<TControl>, IReadOnlyList<TControl>, IDisposable where TControl : InputControl
    {
        private List<TControl> _list;

        /// <summary>
        /// The allocator argument is ignored because storage is a managed List. The package
        /// allocates native memory with it, which Dispose must free. A default-constructed list
        /// here just creates its List on first use.
        /// </summary>
        public InputControlList(Allocator allocator = Allocator.Persistent, int initialCapacity = 0)
        {
            _list = new List<TControl>(Math.Max(initialCapacity, 0));
        }

        public InputControlList(IEnumerable<TControl> values, Allocator allocator = Allocator.Persistent)
        {
            _list = new List<TControl>(values ?? Enumerable.Empty<TControl>());
        }

        public InputControlList(params TControl[] values)
        {
            _list = new List<TControl>(values ?? Array.Empty<TControl>());
        }

        private List<TControl> List => _list ?? (_list = new List<TControl>());

        public int Count => _list?.Count ?? 0;

        public int Capacity
        {
            get => _list?.Capacity ?? 0;
            set => List.Capacity = value;
        }

        public bool IsReadOnly => false;

        public TControl this[int index]
        {
            get => List[index];
            set => List[index] = value;
        }

        public void Add(TControl item) => List.Add(item);

        public void AddRange(IEnumerable<TControl> list, int count = -1, int destinationIndex = -1)
        {
            var items = count < 0 ? list : list.Take(count);
            if (destinationIndex < 0)
            {
                List.AddRange(items);
            }
            else
            {
                List.InsertRange(destinationIndex, items);
            }
        }

        public bool Remove(TControl item) => _list != null && _list.Remove(item);

        public void RemoveAt(int index) => List.RemoveAt(index);

        public void Insert(int index, TControl item) => List.Insert(index, item);

        public int IndexOf(TControl item) => _list?.IndexOf(item) ?? -1;

        public bool Contains(TControl item) => _list != null && _list.Contains(item);

        public void Clear() => _list?.Clear();

        public void CopyTo(TControl[] array, int arrayIndex) => List.CopyTo(array, arrayIndex);

        public TControl[] ToArray(bool dispose = false)
        {
            var result = List.ToArray();
            if (dispose)
            {
                Dispose();
            }
            return result;
        }

        public void Sort<TCompare>(int startIndex, int count, TCompare comparer) where TCompare : IComparer<TControl>
        {
            List.Sort(startIndex, count, comparer);
        }

        public void Dispose() => _list?.Clear();

        public IEnumerator<TControl> GetEnumerator() => List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => $"({string.Join(",", List)})";
    }
}
