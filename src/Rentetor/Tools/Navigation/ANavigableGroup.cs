/*
 * Base for a navigation group that keeps a list of child navigables, picks one when the group is
 * entered and reports whether navigation is on it or inside it. Subclasses fill the raw list
 * through RefreshItems and choose the first and next items. Items and ValidItems rebuild lazily
 * from dirty flags that CallItemsDirty sets on enable and on item, interaction and navigation
 * changes. Entering pushes the group on the context stack and selects an item, which is remembered
 * per group for the next entry. With active navigation on, selecting the group does not enter it:
 * submit enters and cancel leaves; otherwise selecting it enters at once.
 */
using System;
using System.Collections.Generic;
using Rentetor.Attributes;
using Rentetor.Tools.GUI;
using Rentetor.Tools.ValueTarget;
using Rentetor.Tools.Navigation.Internal;
using UnityEngine;
using UnityEngine.EventSystems;
using Values;

namespace Rentetor.Tools.Navigation
{
    [DisallowMultipleComponent]
    public abstract class ANavigableGroup : ANavigable,
        INavigableGroup, INavigableGroupHandler,
        INavigableGroupPush,
        INavigableGroupPop,
        INavigationChangeHandler,
        IInterfaceMessageHandler
    {
        /// <summary>
        /// When true the group is a stop of its own: selecting it does not enter it, OnSubmit
        /// enters it and OnCancel leaves it.
        /// </summary>
        [SerializeField] protected BoolValueRef _activeNavigation;
        /// <summary>
        /// Only has an effect together with _activeNavigation; see OnMoveOutside.
        /// </summary>
        [SerializeField] protected BoolValueRef _constraintActiveNavigation;
        /// <summary>
        /// When true, selecting an item inside the pushed group also sends a submit along the
        /// context stack.
        /// </summary>
        [SerializeField] protected BoolValueRef _directSubmitItem;
        /// <summary>
        /// When true, entering always starts at the first item instead of the remembered one.
        /// </summary>
        [SerializeField] protected BoolValueRef _resetFirstSelected;
        /// <summary>
        /// Object that receives select and deselect events while navigation is inside the group;
        /// see CheckState.
        /// </summary>
        [SerializeField] protected GameObjectValueRef _selectTarget;
        /// <summary>
        /// Lets non-interactable items count as selectable, and is also passed on when child
        /// components are collected.
        /// </summary>
        [SerializeField] protected BoolValueRef _includeNotInteractable;
        /// <summary>
        /// Set true while the context is active and this group is the selected element.
        /// </summary>
        [SerializeField] protected Tools.ValueTarget.BoolTarget _isNavigate;
        /// <summary>
        /// Set true while the context is active and this group is on its stack.
        /// </summary>
        [SerializeField] protected Tools.ValueTarget.BoolTarget _isNavigateIn;

        private UIInteractable _interactable;

        /// <summary>
        /// The raw list is rebuilt on the next read of Items; also set when that list is first
        /// created.
        /// </summary>
        protected bool _isItemDirty;
        /// <summary>
        /// The filtered list is rebuilt on the next read of ValidItems; set whenever the raw list
        /// is rebuilt.
        /// </summary>
        protected bool _isValidItemsDirty;

        /// <summary>
        /// Select target that last got a select event, so CheckState can deselect it once the
        /// target changes.
        /// </summary>
        protected GameObject _selectedTargetRegistered;
        
        private Action _onItemChangeCallback;
        private Action<bool> _onInteractionChangeCallback;
        /// <summary>
        /// Items currently listened to, passed by ref to Listen so the previous set can be
        /// released.
        /// </summary>
        private List<IUpdateableObject> _registeredItems;

        private List<INavigable> _items;
        private List<INavigable> _validItems;

        /// <summary>
        /// Receives the same list instance on every call, and is only called through
        /// CallRefreshItems while _isItemDirty is set.
        /// </summary>
        protected abstract void RefreshItems(List<INavigable> items);
        /// <summary>
        /// Picks the item to enter with when there is no usable remembered item; false means the
        /// group cannot be entered.
        /// </summary>
        protected abstract bool TryGetFirstItem(NavigationContext context, List<INavigable> items, out INavigable firstItem);
        /// <summary>
        /// Picks a replacement for a remembered item that is no longer in items; false falls back
        /// to TryGetFirstItem.
        /// </summary>
        protected abstract bool TryGetNextItem(NavigationContext context, List<INavigable> items, INavigable selected, out INavigable firstItem);

        /// <summary>
        /// Fetched once and cached; if the object has no UIInteractable, the first read adds one,
        /// so reading this property can change the GameObject.
        /// </summary>
        protected UIInteractable Interactable => _interactable ??= TryGetComponent<UIInteractable>(out var interactable)
            ? interactable : gameObject.AddComponent<UIInteractable>();

        /// <summary>
        /// Created once and cached, so every register and unregister call gets the same delegate
        /// without a new allocation.
        /// </summary>
        private Action OnItemChangeCallback => _onItemChangeCallback ??= OnItemChange;
        private Action<bool> OnInteractionChangeCallback => _onInteractionChangeCallback ??= OnInteractionChange;

        public override bool IsInteractable
        {
            get
            {
                // Disallowed interaction or a disabled component rule the group out before the
                // lists are touched; otherwise it needs at least one valid item, and reading
                // ValidItems may rebuild both lists.
                if (!Interactable.AllowInteraction || !isActiveAndEnabled)
                    return false;

                return !ValidItems.IsNullOrEmpty();
            }
        }

        public List<INavigable> Items
        {
            get
            {
                if (_items is null)
                {
                    _items = new();
                    _isItemDirty = true;
                }

                if (_isItemDirty)
                {
                    // CallRefreshItems clears the dirty flag, fills the list and marks the valid
                    // list dirty; the new items are then listened to, the old ones having been
                    // released in CallItemsDirty.
                    CallRefreshItems(_items);
                    _items.Listen(ref _registeredItems, this, OnItemChangeCallback, true);
                }

                return _items;
            }
        }

        public List<INavigable> ValidItems
        {
            get
            {
                if (_validItems is null)
                {
                    _validItems = new();
                    // The first read fills the list whatever the flag says; later reads refill
                    // only when flagged. Refilling reads Items, so a dirty raw list is rebuilt
                    // first.
                    CallRefreshValidItems(_validItems);
                }
                else if (_isValidItemsDirty)
                    CallRefreshValidItems(_validItems);

                return _validItems;
            }
        }

        public bool TryOpenGroup(NavigationContext context)
        {
            var validItems = ValidItems;
            // No remembered item, or reset requested: enter at the first item. If that fails,
            // false is returned and the memory is left as it is.
            if (!context.TryGetLastSelected(this, out var item) || _resetFirstSelected.SafeGetOrDefault())
                return TryGetFirstItem(context, validItems, out item)
                    && TryPushAndSelectItem(context, item);

            // A remembered item that is still valid is selected again.
            if (validItems.Contains(item))
                return TryPushAndSelectItem(context, item);

            // Invalidate item
            if (item is null)
            {
                // A remembered entry that exists but is null is cleared, and the group refuses to
                // open.
                context.RegisterLastSelected(this, null);
                return false;
            }

            // The remembered item is no longer valid, so try the item after it, then the first
            // item. Example: remembered B has become inactive, so B is missing from validItems and
            // TryGetNextItem gets the first chance to pick a replacement.
            if (TryGetNextItem(context, validItems, item, out item)
                    || TryGetFirstItem(context, validItems, out item))
                return TryPushAndSelectItem(context, item);

            // Invalidate item
            context.RegisterLastSelected(this, null);
            return false;
        }

        public void CloseGroup(NavigationContext context)
        {
            // Remove from stack
            context.Pop(this);

            // Only in active-navigation mode does focus return to the group itself after it has
            // been popped.
            if (!_activeNavigation.SafeGetOrDefault())
                return;

            context.Select(this);
        }

        public void OnSelect(NavigationContext context)
        {
            // A group that is still on the stack while the selection is not on it is popped first,
            // so it is not left pushed.
            if (!context.MatchSelected(this) && context.StackContains(this))
                context.Pop(this);

            // Active mode: the group stays selected and only calls Use; entering is left to
            // OnSubmit.
            if (_activeNavigation.SafeGetOrDefault())
            {
                context.Use();
                CheckState(context);

                return;
            }

            // Passive mode: the group is entered right away. CheckState runs whether or not
            // entering succeeded.
            TryOpenGroup(context);
            CheckState(context);
        }

        public void OnUpdate(NavigationContext context)
        {
            // Active groups are only entered and left through submit and cancel, so updates do
            // nothing.
            if (_activeNavigation.SafeGetOrDefault())
                return;

            // The group itself is selected but not entered, for instance because it had no valid
            // items when selected; try again now that it has some.
            if (context.MatchSelected(this))
            {
                if (ValidItems.IsNullOrEmpty())
                    return;

                if (TryOpenGroup(context))
                {
                    CheckState(context);
                    return;
                }
            }

            // The group is pushed but the item StackContains reports for it can no longer be
            // selected, so pop it and select the group again.
            if (context.StackContains(this, out var item) && !CanSelect(item))
            {
                context.Pop(this);
                context.Select(this);
                CheckState(context);
                
                return;
            }
        }

        public void OnDeselect(NavigationContext context)
        {
            // Active mode calls Use on deselect as well; the state flags are refreshed in both
            // modes.
            if (_activeNavigation)
                context.Use();

            CheckState(context);
        }
        public void OnSuspend(NavigationContext context) => CheckState(context);

        public void OnResume(NavigationContext context)
        {
            // The condition order means Use is only called when the group is pushed and its
            // stacked item is no longer selectable; only if Use succeeds does the group fall back
            // to itself.
            if (context.StackContains(this, out var item) && !CanSelect(item) && context.Use())
            {
                context.Pop(this);
                context.Select(this);
            }

            CheckState(context);
        }

        public void OnPush(NavigationContext context) => CheckState(context);

        public void OnPop(NavigationContext context)
        {
            if (_activeNavigation)
                context.Use();

            CheckState(context);
        }

        public void OnMoveOutside(NavigationContext context)
        {
            // Use is called only when both active navigation and the constraint are on; otherwise
            // the context is left untouched.
            if (!_activeNavigation || !_constraintActiveNavigation)
                return;

            context.Use();
        }

        public void OnSubmit(NavigationContext context)
        {
            // Submit enters the group only in active mode, when it is not already pushed and has
            // at least one valid item.
            if (!_activeNavigation
                || context.StackContains(this) || ValidItems.IsNullOrEmpty()
            ) return;

            if (!TryOpenGroup(context))
                return;

            CheckState(context);
        }

        public void OnCancel(NavigationContext context)
        {
            // Cancel applies only to an active group that is currently pushed, and only if Use
            // succeeds.
            if (!_activeNavigation || !context.StackContains(this))
                return;

            if (!context.Use())
                return;

            // CloseGroup pops the group and, in active mode, selects it; the group is then
            // selected once more here.
            CloseGroup(context);
            context.Select(this);
            CheckState(context);
        }

        public bool Contains(INavigable navigable) => Items.Contains(navigable);

        /// <summary>
        /// Appends the matching items without clearing navigables first; reading Items may rebuild
        /// the list.
        /// </summary>
        public void Fill<T>(ICollection<T> navigables) where T : INavigable
        {
            foreach (var item in Items)
            {
                if(item is T navigable)
                    navigables.Add(navigable);
            }
        }

        public void CallItemsDirty()
        {
            // Releases the current items before they are rebuilt; Items listens to the new set on
            // its next read.
            _items.Listen(ref _registeredItems, this, OnItemChangeCallback, false);
            _isValidItemsDirty = true;
            _isItemDirty = true;

            // Calls the base handler rather than the override, because the override calls straight
            // back into this method.
            base.OnNavigationChange();
        }

        protected virtual void RefreshValidItems(List<INavigable> items, List<INavigable> validItems)
        {
            // Keeps the order of items and drops whatever CanSelect rejects.
            validItems.Clear();
            foreach(var item in items)
            {
                if (CanSelect(item))
                    validItems.Add(item);
            }
        }

        protected bool TryPushAndSelectItem(NavigationContext context, INavigable nextItem)
        {
            // Nothing changes unless Use succeeds. The group is pushed and true returned even if
            // selecting the item fails; only a successful select is remembered.
            if (!context.Use())
                return false;

            context.Push(this);
            if (context.Select(nextItem))
                OnSelectItem(context, nextItem);

            return true;
        }

        protected void SelectItem(NavigationContext context, INavigable nextItem)
        {
            // Like TryPushAndSelectItem but without pushing: nothing happens unless both Use and
            // Select succeed.
            if (!context.Use())
                return;

            if (!context.Select(nextItem))
                return;

            OnSelectItem(context, nextItem);
        }

        void OnSelectItem(NavigationContext context, INavigable nextItem)
        {
            // Save last selected
            context.RegisterLastSelected(this, nextItem);

            // The remembered item is where TryOpenGroup returns to. A direct submit is sent only
            // while the group is pushed, and the event-data scope opened next is disposed when the
            // method returns.
            if (!_directSubmitItem || !context.StackContains(this))
                return;

            using var eventContext = context.SetEventData();
            context.CallOnStack<INavigableSubmit>(
                NavigationInterfaceMessage.NavigationSubmit, out _, false
            );
        }

        protected virtual bool CanSelect(INavigable item)
        {
            // Inactive items, or items whose GameObject is inactive in the hierarchy, are never
            // selectable; the include flag only waives the interactable check.
            if (!item.SafeIsActive() || !item.gameObject.activeInHierarchy)
                return false;

            return _includeNotInteractable.SafeGetOrDefault() || item.IsInteractable;
        }

        protected virtual void CheckState(NavigationContext context)
        {
            // Example: context active and the group pushed with a child selected gives isNavigate
            // false and isNavigateIn true, so the select target gets a select event; once the
            // group is popped, target_register becomes null and the old target is deselected.
            var target = context.MatchSelected(this);
            var isActive = context.IsActive;
            var isNavigate = isActive & target;
            var isNavigateIn = isActive && context.StackContains(this);

            _isNavigate.SafeSetValue(isNavigate);
            _isNavigateIn.SafeSetValue(isNavigateIn);

            var target_register = isNavigateIn
                ? _selectTarget.SafeGetOrDefault() : null;

            // If the registered target has not changed, no select or deselect events are sent.
            if (target_register == _selectedTargetRegistered) return;

            // The previous target is deselected before the field is replaced, and only then is the
            // new one selected.
            context.ForceExecuteWithoutUse<IDeselectHandler>(_selectedTargetRegistered, ExecuteEvents.deselectHandler);
            _selectedTargetRegistered = target_register;
            context.ForceExecuteWithoutUse<ISelectHandler>(_selectedTargetRegistered, ExecuteEvents.selectHandler);
        }

        protected void FillChildElement<T>(List<T> items) where T : INavigable
        {
            // The output list is cleared; excludes collects navigables already handled, so nested
            // ones are not listed twice.
            items.Clear();

            using var _0 = PoolableHashSet<INavigable>.Pool(out var excludes);
            using var _1 = this.PoolComponentsInChildren<INavigable>(
                _includeNotInteractable.SafeGetOrDefault(), false, out var cacheItems
            );

            // The group's own component is excluded so it does not list itself.
            excludes.Add(this);

            foreach (var item in cacheItems)
                AddChildElement(items, excludes, item);
        }

        public override void OnNavigationChange() => CallItemsDirty();

        protected override void OnEnable()
        {
            // The lists are dirtied before the interaction callback is registered, so a re-enabled
            // group rebuilds from its current children.
            CallItemsDirty();
            Register(true);
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            Register(false);
            base.OnDisable();
        }

        #region Inner Methods

        void OnItemChange() => CallItemsDirty();

        void OnInteractionChange(bool allow)
        {
            // Allowing interaction rebuilds both lists; disallowing only notifies through the base
            // handler and keeps the lists.
            if (allow)
                CallItemsDirty();
            else
                base.OnNavigationChange();
        }

        void CallRefreshItems(List<INavigable> items)
        {
            // Cleared before RefreshItems, so a read of Items during the refresh does not start
            // another one; the valid list is marked dirty after the raw list is filled.
            _isItemDirty = false;
            RefreshItems(items);
            _isValidItemsDirty = true;
        }

        void Register(bool toggle)
        {
            Interactable.RegisterUpdateCallback(OnInteractionChangeCallback, toggle);
        }

        void CallRefreshValidItems(List<INavigable> validItems)
        {
            _isValidItemsDirty = false;
            RefreshValidItems(Items, validItems);
        }

        void AddChildElement<T>(ICollection<T> items, HashSet<INavigable> excludes, INavigable child) where T : INavigable
        {
            if (excludes.Contains(child)) return;

            // A child exposing INavigableExcludeFromGroup drops that navigable and everything
            // nested under it.
            if (child.TryGetNavigable<INavigableExcludeFromGroup>(out var exclude))
            {
                ExcludeRecursively(items, excludes, exclude);
                return;
            }

            // A child that cannot supply a T is excluded together with its nested items.
            if (!child.TryGetNavigable<T>(out var navigable))
            {
                ExcludeRecursively(items, excludes, child);
                return;
            }

            // When the child resolves to a different navigable, that one is handled instead and
            // the child itself is excluded.
            if (!child.Equals(navigable))
            {
                AddChildElement(items, excludes, navigable);
                ExcludeRecursively(items, excludes, child);

                return;
            }

            // A plain T is added, then the items of a nested group are excluded so they belong to
            // that group. Example: child group G holding a and b adds G, and removes a and b if
            // they were listed earlier.
            items.Add(navigable);
            excludes.Add(navigable);
            ExcludeItemsRecursively(items, excludes, child);
        }

        void ExcludeRecursively<T>(ICollection<T> items, HashSet<INavigable> excludes, INavigable navigable) where T: INavigable
        {
            // HashSet.Add returning false means the navigable was already handled, which also
            // stops the recursion on repeats.
            if (!excludes.Add(navigable))
                return;

            // Removes an item that was added before it turned out to be nested.
            if (navigable is T item)
                items.Remove(item);

            ExcludeItemsRecursively(items, excludes, navigable);
        }

        void ExcludeItemsRecursively<T>(ICollection<T> items, HashSet<INavigable> excludes, INavigable navigable) where T: INavigable
        {
            // Only groups have nested items; Fill reads that group's Items, which may rebuild its
            // list.
            if(navigable is not INavigableGroup group)
                return;

            using var _ = PoolableList<INavigable>.Pool(out var childs);
            group.Fill(childs);

            foreach (var child in childs)
                ExcludeRecursively(items, excludes, child);
        }

        #endregion

        /// <summary>
        /// Explicit interface implementation that gives INavigable the component's GameObject.
        /// </summary>
        GameObject INavigable.gameObject => gameObject;
    }
}
