/*
 * Marks a subtree as a navigable group whose members are all INavigable components below it. The
 * group itself reports as not interactable. The member list is built lazily and rebuilt on the
 * next read after the component is enabled or navigation changes. Callers read the members through
 * Fill, filtered by type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// ExecuteAlways makes OnEnable and the rest run in edit mode as well as in play mode.
    /// </summary>
    [ExecuteAlways]
    public class IgnoreNavigableGroup : ANavigable, INavigableExcludeFromGroup, INavigableGroup
    {
        private bool _isDirty = true;
        public override bool IsInteractable => false;
        
        private List<INavigable> _items;
        /// <summary>
        /// On first read the list is created and filled. After that it is refilled only when
        /// _isDirty is set, so repeated reads between changes reuse the same list.
        /// </summary>
        private List<INavigable> Items
        {
            get
            {
                if (_items == null)
                {
                    RefreshItems(_items = new List<INavigable>());
                    return _items;
                }


                if (_isDirty)
                {
                    _isDirty = false;
                    RefreshItems(_items);
                }


                return _items;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _isDirty = true;
        }

        /// <summary>
        /// Membership is decided by transform hierarchy, not by the cached list, so any object
        /// under this transform counts, even if it is absent from Items.
        /// </summary>
        public bool Contains(INavigable navigable)
        {
            return navigable.gameObject.transform.IsChildOf(transform);;
        }

        public void Fill<T>(ICollection<T> navigables) where T : INavigable
        {
            foreach (var item in Items)
            {
                // Entries that are not of type T are skipped. For example, Fill<Selectable-like T>
                // copies only those members and leaves others out.
                if(!(item is T matchingElement)) continue;
                
                navigables.Add(matchingElement);
            }
        }

        public override void OnNavigationChange()
        {
            base.OnNavigationChange();
            _isDirty = true;
        }
        
        private void RefreshItems(List<INavigable> navigables)
        {
            _isDirty = false;
            this.GetComponentsInChildren(true, false, navigables);
        }
        
        UnityEngine.GameObject INavigable.gameObject => gameObject;
    }
}
