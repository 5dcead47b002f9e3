/*
 * A navigation group whose selectable item is tied to the current child of a MoveRectToChild.
 * Selection may only land on an item whose transform is that child or contains it. While the group
 * is on the navigation stack, a selection that the MoveRectToChild maps to one of its child
 * indices moves the rect to follow it. When the child changes, the items are marked dirty, parents
 * implementing INavigationChangeHandler get a message, and the subclass hook runs. Subclasses add
 * their own listeners through AdditionalRegister, which receives the same toggle on enable and on
 * disable.
 */
using System;
using Rentetor.Tools.Navigation;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public class MoveRectNavigableGroup : DirectionNavigableGroup, INavigableGroupSelected
    {
        [SerializeField]
        private MoveRectToChild _moveRect;

        #region Callbacks
        private Action _onChildChangeCallback;
        private Action OnChildChangeCallback => _onChildChangeCallback ??= OnChildChange;
        #endregion


        public MoveRectToChild MoveRect => _moveRect;


        protected virtual void AdditionalRegister(bool toggle)
        {

        }

        protected virtual void OnAdditionalChildChange()
        {

        }

        #region MonoBehaviour
        protected override void OnEnable()
        {
            base.OnEnable();
            Register(true);
        }

        protected override void OnDisable()
        {
            Register(false);
            base.OnDisable();
        }
        #endregion
        #region Override
        protected override bool CanSelect(INavigable item)
        {
            if (!base.CanSelect(item))
            {
                return false;
            }

            Transform itemTransform = item.gameObject.transform;
            RectTransform selectedChild = _moveRect.Child;

            // Unity's IsChildOf also returns true when both transforms are the same, so the item
            // holding the child, or any item above it, passes.
            return selectedChild.IsNotNull() && itemTransform.IsNotNull() && selectedChild.IsChildOf(itemTransform);
        }

        protected override void CheckState(NavigationContext context)
        {
            base.CheckState(context);

            // Only a group on the current navigation stack moves the rect, so selections elsewhere
            // leave the index as it is.
            if (!context.StackContains(this))
            {
                return;
            }

            if (!_moveRect.IsChildOf(context.Selected?.gameObject.Safe().transform, out int index))
            {
                return;
            }

            _moveRect.ChildIndex = index;
        }
        #endregion
        #region Interface
        public bool TryGetSelected(NavigationContext context, ref INavigable selected)
        {
            // Safe() guards against an empty Child before the navigable is looked up on the
            // child's game object.
            return context.TryGetNavigable(_moveRect.Child.Safe()?.gameObject, out selected);
        }
        #endregion

        private void Register(bool toggle)
        {
            // The cached delegate lets the same instance be removed on disable as was added on
            // enable.
            _moveRect.Safe()?.Listen(this, OnChildChangeCallback, toggle);

            AdditionalRegister(toggle);
        }

        private void OnChildChange()
        {
            CallItemsDirty();
            InterfaceMessage.ExecuteInParent<INavigationChangeHandler>(gameObject, NavigationInterfaceMessage.NavigationChangeHandler);

            OnAdditionalChildChange();
        }
    }
}
