/*
 * Collects the INavigable components found under this object's children, searching down to a
 * configurable depth. A child that carries an INavigable is added and its own children are not
 * searched, while other children are searched one level deeper. The list is cleared and refilled
 * whenever _isDirty is set, and OnEnable and OnNavigationChange both set it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public class NavigationGroup : UIBehaviour, INavigationChangeHandler, IInterfaceMessageHandler
    {
        /// <summary>
        /// Extra levels searched below the direct children: 0 checks only the direct children, and
        /// 10 reaches eleven levels down.
        /// </summary>
        [SerializeField] private int _deepLevel = 10;

        private List<INavigable> _navigables;
        private bool _isDirty = true;

        private List<INavigable> Navigables => _navigables ?? (_navigables = new List<INavigable>());

        protected override void OnEnable()
        {
            base.OnEnable();
            _isDirty = true;
        }

        // Create a Dirty System to prevent Control rebuild for every selection
        public void OnNavigationChange()
        {
            _isDirty = true;
        }

        /// <summary>
        /// Returns the group's internal list itself, so a later rebuild changes what callers
        /// already hold.
        /// </summary>
        public IEnumerable<INavigable> GetAllNavigables()
        {
            return GetNavigables();
        }

        private List<INavigable> GetNavigables()
        {
            List<INavigable> navigables = Navigables;
            if (_isDirty)
            {
                navigables.Clear();
                AddComponentsInDeepLevelChildren(transform, navigables, _deepLevel);
            }
            return navigables;
        }

        /// <summary>
        /// Children are visited in sibling order and depth first, so the list follows the hierarchy
        /// order.
        /// </summary>
        private void AddComponentsInDeepLevelChildren(Transform root, List<INavigable> nav, int deepLevel)
        {
            int childCount = root.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                Transform child = root.GetChild(i);
                if (child.TryGetComponent(out INavigable navigable))
                {
                    nav.Add(navigable);
                    continue;
                }
                if (deepLevel > 0)
                {
                    AddComponentsInDeepLevelChildren(child, nav, deepLevel - 1);
                }
            }
        }
    }
}
