/*
 * Base pool that tracks elements in two sets, those available and those handed out, plus a
 * protection count per element. Get takes an available element or creates one, records it as used
 * and prepares it; Free resets it and moves it back to the available set. A protected element that
 * is freed only leaves the used set, and it is reset and made available when its last protection
 * is released. Subclasses decide how elements are created and what counts as null.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools
{
    public abstract class Pooler<T> : IPooler, IPoolerProtect where T : IPoolable
    {
        private HashSet<T> _available;
        private HashSet<T> _used;
        /// <summary>
        /// Number of live protections per element; entries are removed when ReleaseProtect brings a
        /// count down to zero.
        /// </summary>
        private Dictionary<T, int> _protected;

        public string Name { get; private set; }

        private HashSet<T> Available => _available ?? (_available = new HashSet<T>(64));
        private HashSet<T> Used => _used ?? (_used = new HashSet<T>(64));
        private Dictionary<T, int> Protected => _protected ?? (_protected = new Dictionary<T, int>(64));

        public int AvailableCount => _available.SafeCount();

        public int UsedCount => _used.SafeCount();

        public int TotalCount => AvailableCount + UsedCount;

        public int ProtectCount => _protected.SafeCount();

        public Pooler(int initialCount)
        {
            SetName();
            for (int i = 0; i < initialCount; i++)
            {
                Available.Add(InstantiateElement());
            }
        }

        protected abstract T InstantiateElement();

        public T Get()
        {
            T element = GetElement();
            PrepareElement(element);
            return element;
        }

        public void Free(T element)
        {
            if (IsNull(element))
            {
                return;
            }

            // A protected element is only dropped from the used set here; ReleaseProtect resets it
            // and makes it available once the last protection ends.
            if (IsProtected(element))
            {
                _used?.Remove(element);
                return;
            }

            ResetElement(element);
            FreeElement(element);
        }

        public void Free(List<T> poolables)
        {
            if (poolables.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0, count = poolables.Count; i < count; i++)
            {
                Free(poolables[i]);
            }
        }

        public T FindUsed(System.Predicate<T> predicate)
        {
            if (_used.IsNullOrEmpty() == false)
            {
                foreach(var item in _used)
                {
                    if(predicate(item))
                    {
                        return item;
                    }
                }
            }

            return default(T);
        }

        public void FreeAll()
        {
            // Iterates over a pooled copy because Free removes elements from the used set, which
            // would break enumeration of that set.
            using (_used.Pool(out var list))
            {
                foreach (T element in list)
                {
                    Free(element);
                }
            }
        }

        public virtual void Clear()
        {
            this.FreeAll();
            _available?.Clear();
            _used?.Clear();
            _protected?.Clear();
        }

        /// <summary>
        /// Stops tracking every used element that isn't protected, without resetting it or making
        /// it available again.
        /// </summary>
        public virtual void Clean()
        {
            if (_used.IsNullOrEmpty())
            {
                return;
            }

            if (_protected.IsNullOrEmpty())
            {
                _used?.Clear();
                return;
            }

            _used.IntersectWith(_protected.Keys);
        }

        public SProtect Protect(T element)
        {
            // Only elements currently in use can be protected; otherwise a default handle is
            // returned, and its Dispose does nothing because its pooler is null.
            if (_used == null || _used.Contains(element) == false)
            {
                return default;
            }

            Protected.AddInt(element, 1);
            return new SProtect(this, element);
        }

        public void ReleaseProtect(SProtect protect)
        {
            T element = protect.Value;
            if (_protected == null || _protected.ContainsKey(element) == false)
            {
                return;
            }

            // A positive result means other protections remain; e.g. after two Protect calls, the
            // first release leaves 1 and returns here.
            if (_protected.AddInt(element, -1) > 0)
            {
                return;
            }

            _protected.Remove(element);

            // If the element is still in the used set, its holder hasn't freed it, so it stays in
            // use. If Free already removed it, it was only waiting for this release.
            if (_used != null && _used.Contains(element))
            {
                return;
            }

            ResetElement(element);
            FreeElement(element);
        }

        protected virtual void ResetElement(T element)
        {
            element.ResetElement();
        }

        protected virtual void PrepareElement(T element)
        {
            element.Prepare();
        }

        protected virtual bool IsProtected(T element)
        {
            return _protected?.ContainsKey(element) ?? false;
        }

        protected virtual bool IsNull(T element)
        {
            return element == null;
        }

        protected virtual T GetElement()
        {
            T element;
            var available = Available;
            // Deal with NULL
            if (available.IsNullOrEmpty())
            {
                element = InstantiateElement();
            }
            else
            {
                // Takes whichever element the set yields first. A null one, such as a destroyed
                // Unity object, is discarded and the lookup repeats until a live element is found,
                // or until the set is empty and a new one is created.
                element = available.First();
                available.Remove(element);
                if (IsNull(element))
                {
                    UnityEngine.Debug.LogWarning("Poolable is null, get a new one");
                    return GetElement();
                }
            }

            Used.Add(element);
            return element;
        }

        protected virtual void FreeElement(T poolable)
        {
            _used?.Remove(poolable);
            Available.Add(poolable);
        }

        private void SetName()
        {
            // Builds a readable type name: e.g. PoolableList<int> has the name PoolableList`1 and
            // becomes PoolableList<Int32>; with two type arguments the loop strips `2 as well,
            // giving PoolableDictionary<String, Int32>.
            var type = typeof(T);
            var name = type.Name;
            name = name.Replace("`1", string.Empty);
            var genericTypes = type.GenericTypeArguments.ToList();
            if (genericTypes.IsNullOrEmpty() == false)
            {
                for (int i = 1; i <= genericTypes.Count; i++)
                {
                    name = name.Replace("`" + i.ToString(), string.Empty);
                }
                System.Func<System.Type, string> c = t => t.Name;
                name = $"{name}<{genericTypes.ConcatToString(", ", null, c)}>";
            }

            Name = name;
        }

        public struct SProtect : System.IDisposable
        {
            public Pooler<T> Pooler { get; private set; }
            public T Value { get; private set; }

            internal SProtect(Pooler<T> pooler, T value)
            {
                Value = value;
                Pooler = pooler;
            }

            public void Dispose()
            {
                // The pooler is cleared before releasing, so disposing this same handle again does
                // nothing.
                var pooler = Pooler;
                Pooler = null;
                pooler?.ReleaseProtect(this);
                Value = default;
            }
        }
    }
}
