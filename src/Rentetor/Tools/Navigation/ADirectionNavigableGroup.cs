using UnityEngine;
using UnityEngine.Serialization;
using Rentetor.Tools.Extensions;
using System.Collections.Generic;
using Values;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// Abstract class for a direction based <see cref="INavigableGroupHandler"/>
    /// </summary>
    public abstract class ADirectionNavigableGroup : ANavigableGroup, INavigableMove
    {
        [SerializeField] protected NavigableValueRef _firstSelected = null;

        /// <summary>
        /// Only tried after _firstSelected fails to give a selectable item.
        /// </summary>
        [SerializeField, LObsolete("Use Navigable directly"), FormerlySerializedAs("_firstSelected")] protected Values.GameObjectValueRef _firstSelectedRoot = null;
        [SerializeField] protected Values.Vector2ValueRef _direction = null;
        [SerializeField] protected Values.BoolValueRef _loop = null;

        /// <inheritdoc/>
        public void OnMove(NavigationContext context)
        {
            // Groups not on the context stack ignore the move.
            if (!context.StackContains(this)) return;
            if (!context.TryGetAxis(_direction, out float axis))
            {
                OnMoveOutside(context);
                return;
            }

            // An axis of exactly 0 counts as previous here, but as next in TryGetNextItem.
            bool next = axis > 0;
            var items = ValidItems;
            if (items.IsNullOrEmpty()) return;

            var selected = context.Selected;
            if (!TryGetIndex(context, items, selected, out int index, out _)) // Index might be not valid anymore in valid items
            {
                // With no usable selection, next starts at -1 so the first step lands on index 0.
                // Previous starts at 0, so without loop it finds nothing and the move goes outside
                // the group.
                index = next ? -1 : 0;
            }
            if (!TryGetNextValidItem(items, index, next, _loop.SafeGetOrDefault(), out var nextItem))
            {
                OnMoveOutside(context);
                return;
            }
            // The full Items list is searched, so the current entry is popped even when it is no
            // longer among the valid items.
            if (TryGetIndex(context, Items, selected, out _, out var selectedItem))
            {
                context.Pop(selectedItem);
            }
            SelectItem(context, nextItem);
        }

        /// <inheritdoc/>
        protected override bool TryGetFirstItem(NavigationContext context, List<INavigable> items, out INavigable firstItem)
        {
            // Fallback order is _firstSelected, then the legacy root object, then the first item.
            firstItem = _firstSelected.SafeGetOrDefault();
            if (firstItem.TryGetNavigable(out firstItem) && CanSelect(firstItem))
                return true;

            if (context.TryGetNavigable<INavigable>(_firstSelectedRoot.SafeGetOrDefault(), out firstItem) && CanSelect(firstItem))
                return true;

            firstItem = items.First();
            if (firstItem == null || !CanSelect(firstItem))
            {
                Debug.LogWarning($"[{this}]Try to select a non selectable item. {firstItem}. it will Set item dirty.", this);
                CallItemsDirty();
                firstItem = items.First();
            }

            return firstItem != null;
        }

        /// <inheritdoc/>
        protected override bool TryGetNextItem(NavigationContext context, List<INavigable> items, INavigable selected, out INavigable next)
        {
            next = null;
            if (selected == null || !context.TryGetAxis(_direction, out float axis))
                return false;
            // A selection missing from the filtered list is looked up again in the full Items
            // list.
            int index = items.IndexOf(selected);
            if (index < 0)
            {
                items = Items;
                index = items.IndexOf(selected);
                if (index < 0)
                    return false;
            }
            var nextAxis = axis >= 0;
            return TryGetNextValidItem(items, index, nextAxis, _loop.SafeGetOrDefault(), out next);
        }

        /// <summary>
        /// Retrieve the next interactable element given the indices within the set of Elements.
        /// </summary>
        /// <param name="items"> elements to browse </param>
        /// <param name="selectedIndex">index of the element return by <see cref="INavigableGroup.SelectedElement"/></param>
        /// <param name="next">should it go to the next (top/right) element or the previous (down/left) element</param>
        /// <param name="loop">should it loop to the last element if the selection is out.</param>
        /// <param name="nextItem"> the Navigable item we got. Null if none</param>
        protected bool TryGetNextValidItem(List<INavigable> items, int selectedIndex, bool next, bool loop, out INavigable nextItem)
        {
            // At most count steps are taken, so each index is visited at most once. An empty list
            // returns false. Without loop, count 4, index 3 and next give i = 4, which ends the
            // search. With loop, the index is wrapped by PositiveModulo instead, and the last step
            // can return to the starting item if it is still selectable.
            nextItem = null;
            var inc = next.ToSign();
            var count = items.Count;
            for (int t = 1; t <= count; t++)
            {
                int i = selectedIndex + t * inc;
                if (loop)
                {
                    i = i.PositiveModulo(count);
                }
                else if (next)
                {
                    if (i >= count) return false; // means its by design. or on the first element
                }
                else
                {
                    if (i < 0) return false; // means its by design. or on the last element 
                }
                var element = items[i];
                if (CanSelect(element))
                {
                    nextItem = element;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// from an element, check if current group <see cref="ANavigableGroup.Items"/> contains it or a parent of it. 
        /// </summary>
        /// <param name="element"> the target element</param>
        /// <param name="items"> the set of Elements</param>
        /// <param name="index"> the index of the found item in <paramref name="items"/></param>
        /// <param name="item"> the element or a parent of it contained by <paramref name="items"/></param>
        /// <returns>
        /// true if the element or a parent of it is contained by <paramref name="items"/> - 
        /// false otherwise
        /// </returns>
        protected bool TryGetIndex(NavigationContext context, List<INavigable> items, INavigable element, out int index, out INavigable item)
        {
            // A direct match wins. Otherwise the group item holding the element is looked for.
            // index stays -1 when neither is in items.
            index = items.IndexOf(element);
            if (index >= 0)
            {
                item = items[index];
                return true;
            }
            if (this.IsGroupElement(element, out item))
            {
                return (index = items.IndexOf(item)) >= 0;
            }
            return false;
        }

        /// <summary>
        /// Replaces the first-selected reference with the first ANavigable in Items, creating the
        /// reference when there is none.
        /// </summary>
        private void SetFirstSelected()
        {
            var item = Items.FilterCast<ANavigable>().First();
            if (_firstSelected == null)
            {
                _firstSelected = new NavigableValueRef(item);
                return;
            }
            _firstSelected.SetFixed(item);
        }
    }
}
