/*
 * Gives each element type one shared pooler, created on first use, behind static Get, Free,
 * FindUsed and Protect calls; the two-argument form lets the caller pick the pooler class. The
 * non-generic class adds Free and Protect extension methods so an element can return itself to the
 * shared pool for its own type.
 */
using System;
using System.Collections.Generic;

namespace Rentetor.Tools
{
    public static class StaticPooler<T, TPooler> where T : IPoolable, new() where TPooler : Pooler<T>, new()
    {
        private static TPooler _pooler;
        /// <summary>
        /// Built with TPooler's parameterless constructor the first time any member is used,
        /// including Free.
        /// </summary>
        private static TPooler Pooler => _pooler ?? (_pooler = new TPooler());
        public static TPooler Pool => Pooler;

        public static T Get()
        {
            return Pooler.Get();
        }

        public static void Free(T element)
        {
            Pooler.Free(element);
        }

        public static void Free(IEnumerable<T> elements)
        {
            if (elements == null)
            {
                return;
            }
            foreach (var element in elements)
            {
                Free(element);
            }
        }

        public static void FreeAndClear(List<T> elements)
        {
            if (elements == null)
            {
                return;
            }
            foreach (var element in elements)
            {
                Free(element);
            }
            elements.Clear();
        }

        public static T FindUsed(Predicate<T> predicate)
        {
            return Pooler.FindUsed(predicate);
        }
    }

    public static class StaticPooler<T> where T : IPoolable, new()
    {
        private static ConcretePooler<T> _pooler;
        /// <summary>
        /// Created with 10 ready elements on first Get, FindUsed or Protect; the counted
        /// constructor also adds it to the debugger's list.
        /// </summary>
        private static ConcretePooler<T> Pooler => _pooler ?? (_pooler = new ConcretePooler<T>(10));

        public static IPooler Pool => Pooler;

        public static T Get()
        {
            return Pooler.Get();
        }

        public static void Free(T element)
        {
            // Uses the field directly, so freeing before this type's pooler exists does nothing
            // rather than creating it.
            _pooler?.Free(element);
        }

        public static void Free(IEnumerable<T> elements)
        {
            if (elements == null)
            {
                return;
            }
            foreach (var element in elements)
            {
                Free(element);
            }
        }

        public static void Free(ICollection<T> elements)
        {
            if (elements == null)
            {
                return;
            }
            foreach (var element in elements)
            {
                Free(element);
            }
        }

        public static void Free<K>(Dictionary<K, T>.ValueCollection elements)
        {
            if (elements == null)
            {
                return;
            }
            foreach (var element in elements)
            {
                Free(element);
            }
        }

        public static void FreeAndClear(List<T> elements)
        {
            if (elements == null)
            {
                return;
            }
            foreach (var element in elements)
            {
                Free(element);
            }
            // Cleared after freeing so the list holds no elements the pool may hand out again.
            elements.Clear();
        }

        public static T FindUsed(Predicate<T> predicate)
        {
            return Pooler.FindUsed(predicate);
        }

        /// <summary>
        /// Only elements currently in use are protected, and the returned handle must be disposed
        /// to release the protection.
        /// </summary>
        public static Pooler<T>.SProtect Protect(T element)
        {
            return Pooler.Protect(element);
        }
    }

    public static class StaticPooler
    {
        /// <summary>
        /// Dispatches on the static type T, so an element held through a base-type variable goes to
        /// that type's pool.
        /// </summary>
        public static void Free<T>(this T element) where T : IPoolable, new()
        {
            StaticPooler<T>.Free(element);
        }

        public static Pooler<T>.SProtect Protect<T>(this T element) where T : IPoolable, new()
        {
            return StaticPooler<T>.Protect(element);
        }
    }

}
