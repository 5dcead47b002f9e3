using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public static class NavigationExtensions
    {
        /// <summary>
        /// Clears this data if it's not null, creates a new one otherwise.
        /// </summary>
        /// <param name="data">The BaseEventData that will be cleared or created.</param>
        /// <returns>The newly cleared or created BaseEventData.</returns>
        public static PointerEventData ResetOrCreate(this PointerEventData data)
        {
            if (data == null) { data = new PointerEventData(EventSystem.current); }
            else { data.Reset(); }

            return data;
        }

        /// <summary>
        /// Clears this data if it's not null, creates a new one otherwise.
        /// </summary>
        /// <param name="data">The BaseEventData that will be cleared or created.</param>
        /// <returns>The newly cleared or created BaseEventData.</returns>
        public static BaseEventData ResetOrCreate(this BaseEventData data)
        {
            if (data == null) { data = new BaseEventData(EventSystem.current); }
            else { data.Reset(); }

            return data;
        }

        /// <summary>
        /// Returns true if the given element is the same as this or if it's a child of this.
        /// If true, returns the group that is directly relative to this. Will also return true if this is the given element.
        /// </summary>
        /// <param name="group">The group to check.</param>
        /// <param name="element">The INavigable to check.</param>
        /// <param name="item">The INavigable relative to this.</param>
        /// <returns></returns>
        public static bool IsGroupElement(this INavigableGroup group, INavigable element, out INavigable item)
        {
            // Direct members return themselves; nested matches return the direct subgroup holding
            // them.
            if (group.Contains(element))
            {
                item = element; return true;
            }

            // Pooled list is returned to the pool when the using block ends, even on an early
            // return.
            using (PoolableList<INavigableGroup>.Pool(out List<INavigableGroup> list))
            {
                group.Fill(list);
                foreach (INavigableGroup subGroup in list)
                {
                    if (IsGroupElement(subGroup, element, out item))
                    {
                        item = subGroup; return true;
                    }
                }
            }

            item = null; return false;
        }

        /// <summary>
        /// Returns true if the given element is the same as navigable, based on <see cref="TryGetNavigable{T}"/> from navigable and element.
        /// </summary>
        /// <param name="navigable">The T navigable to check.</param>
        /// <param name="element">The U element to check.</param>
        /// <typeparam name="T">The navigable type.</typeparam>
        /// <typeparam name="U">The element type.</typeparam>
        /// <returns></returns>
        public static bool Match<T, U>(this T navigable, U element) where T : INavigable where U: INavigable
        {
            // Two null navigables count as a match; one null and one not do not.
            if (navigable.SafeIsNull() || element.SafeIsNull()) { return navigable.SafeIsNull() && element.SafeIsNull(); }
            if (navigable.TryGetNavigable(out U navigableElement) && navigableElement.Equals(element)) { return true; }
            if (element.TryGetNavigable(out T elementNavigable) && elementNavigable.Equals(navigable)) { return true; }

            return false;
        }

        public static bool SafeIsNull<T>(this T navigable) where T : INavigable
            => navigable.Safe() == null;

        public static bool SafeIsNotNull<T>(this T navigable) where T : INavigable
            => navigable.Safe() != null;

        public static T Safe<T>(this T navigable) where T : INavigable
        {
            if (navigable == null) { return default; }

            // Destroyed Unity objects compare non-null in C#, so they are checked through IsNull.
            if (navigable is Object unityObject)
            {
                if (unityObject.IsNull()) { return default; }
            }

            if (navigable.gameObject.IsNull()) { return default; }
            return navigable;
        }

        public static bool SafeIsActive<T>(this T navigable) where T : INavigable
        {
            T safe = navigable.Safe();
            if (safe == null) { return false; }

            return safe.IsActive();
        }

        public static GameObject SafeGO<T>(this T navigable) where T : INavigable
            => navigable.Safe()?.gameObject.Safe();

        public static bool TryGetNavigable<T>(this INavigable source, out T navigable) where T : INavigable
        {
            if (source.SafeIsNull()) { navigable = default; return false; }
            // The typed proxy is tried before the direct type check, so a proxy that is also a T
            // resolves to its target.
            if (source is INavigableProxy<T> projectedProxy
                && projectedProxy.TryGet(out navigable)
                && !navigable.Equals(source))
            { return navigable.TryGetNavigable(out navigable); }

            if (source is T tNavigable)
            {
                navigable = tNavigable;
                return true;
            }

            if (source is INavigableProxy proxy
                && proxy.TryGet(out navigable)
                && !navigable.Equals(source))
            { return navigable.TryGetNavigable(out navigable); }

            navigable = default;
            return false;
        }
    }
}
