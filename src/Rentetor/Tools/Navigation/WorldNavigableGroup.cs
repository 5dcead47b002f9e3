/*
 * Moves between a group's child items by direction: a move picks the closest valid item along the
 * move vector, optionally snapped to a grid and wrapping when _loop is set. With nothing selected,
 * the first item is taken from, in order: a continuation from the current or previous selection
 * outside the group, _firstSelected, _firstSelectedRoot, and finally the first listed item. Items
 * are rebuilt from the children and marked dirty whenever the transform's children change.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

using NaughtyAttributes;

using Values;
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools.Navigation {
    public class WorldNavigableGroup : ANavigableGroup, INavigableMove {
        [SerializeField]
        private BoolValueRef _loop;
        [SerializeField]
        private BoolValueRef _forceGrid;

        [SerializeField]
        private NavigableValueRef _firstSelected;

        [SerializeField, LObsolete("Use Navigable directly")]
        [FormerlySerializedAs("_firstSelected")]
        private GameObjectValueRef _firstSelectedRoot;

        /// <summary>
        /// TryGetNext turns this into a minimum dot value of 1 - clamp01(tolerance): 0.5 gives 0.5
        /// and 0.2 gives 0.8. A missing value yields NaN, which is passed through unchanged.
        /// </summary>
        [SerializeField]
        private FloatValueRef _directionTolerance = new(0.5f);

        public void OnMove(NavigationContext context) {
            // Moves apply only while this group is on the context's navigation stack.
            if(!context.StackContains(this)) {
                return;
            }

            var moveVector = context.AxisEventData.moveVector;
            var source = context.Selected;
            if(_forceGrid.SafeGetOrDefault()) {
                moveVector = NavigationUtility.ToGrid(moveVector, 1f);
            }

            if(source == null) {
                if(TryGetFirstItem(context, ValidItems, out var firstItem)) {
                    SelectItem(context, firstItem);
                }
                return;
            }

            // When no item lies in the move direction, leaving the group is handed to
            // OnMoveOutside.
            if(!TryGetNext(context, ValidItems, source, moveVector, out var next)) {
                OnMoveOutside(context);
                return;
            }

            // The item holding the current selection is found directly or through its group
            // element, and popped from the context before the next item is selected.
            if(TryGetIndex(context, Items, source, out var _, out var item)) {
                context.Pop(item);
            }
            SelectItem(context, next);
        }

        private bool TryGetNext(NavigationContext context, List<INavigable> items, INavigable source, Vector2 moveVector, out INavigable next) {
            if(source == null || items.IsNullOrEmpty()) {
                next = null;
                return false;
            }

            // The source and the item containing it are removed so FindClosest cannot return the
            // current selection.
            using(items.Pool(out var pool)) {
                pool.Remove(source);
                if(TryGetIndex(context, Items, source, out int sourceIndex, out var sourceItem)) {
                    pool.Remove(sourceItem);
                }

                float tolerance = _directionTolerance.SafeGetOrDefault(float.NaN);
                float dot = float.IsNaN(tolerance) ? float.NaN : 1f - Mathf.Clamp01(tolerance);
                next = NavigationUtility.FindClosest(source, pool, moveVector, _loop.SafeGetOrDefault(), dot);
                return next != null;
            }
        }

        protected override bool TryGetFirstItem(NavigationContext context, List<INavigable> items, out INavigable firstItem) {
            var axisEventData = context.AxisEventData;
            if(axisEventData != null) {
                var source = context.Selected;
                var moveVector = axisEventData.moveVector;
                // A selection already inside this group is skipped, so entering from outside
                // continues in the move direction from where focus came.
                if(source != null && !source.Match(this) && TryGetNext(context, items, source, moveVector, out firstItem)) {
                    return true;
                }
                source = context.PreviousSelected;
                if(source != null && !source.Match(this) && TryGetNext(context, items, source, moveVector, out firstItem)) {
                    return true;
                }
            }
            firstItem = _firstSelected.SafeGetOrDefault();
            // Each configured fallback must also pass CanSelect; an item that cannot be selected
            // falls through to the next option.
            if(firstItem.TryGetNavigable(out firstItem) && CanSelect(firstItem)) {
                return true;
            }
            if(context.TryGetNavigable(_firstSelectedRoot.SafeGetOrDefault(), out firstItem) && CanSelect(firstItem)) {
                return true;
            }

            firstItem = items.First();
            return firstItem != null;
        }
        /// <summary>
        /// Without an axis event, the search defaults to moving right.
        /// </summary>
        protected override bool TryGetNextItem(NavigationContext context, List<INavigable> items, INavigable selected, out INavigable next)
            => TryGetNext(context, items, selected, context.AxisEventData?.moveVector ?? Vector2.right, out next);
        #region Life
        protected void OnTransformChildrenChanged()
            => CallItemsDirty();
        #endregion

        #region Items
        protected override void RefreshItems(List<INavigable> items)
            => this.FillChildElement(items);
        #endregion

        #region Utility
        /// <summary>
        /// Resolves element to its entry in items, directly when it is listed, otherwise through
        /// the group element that contains it. item holds the resolved element, and index is -1
        /// with a false result when neither lookup finds it.
        /// </summary>
        protected bool TryGetIndex(NavigationContext context, List<INavigable> items, INavigable element, out int index, out INavigable item) {
            item = element;
            index = items.IndexOf(element);
            if(index >= 0) {
                return true;
            }

            if(this.IsGroupElement(element, out item)) {
                index = items.IndexOf(item);
                return index >= 0;
            }
            return false;
        }
        #endregion

        #region Editor
        /// <summary>
        /// Sets _firstSelected to the first ANavigable among Items. It creates the reference when
        /// it is null and otherwise fixes its value.
        /// </summary>
        private void SetFirstSelected() {
            var firstNavigableItem = Items.FilterCast<ANavigable>().First();
            if(_firstSelected == null) {
                _firstSelected = new NavigableValueRef(firstNavigableItem);
                return;
            }
            _firstSelected.SetFixed(firstNavigableItem);
        }
        #endregion
    }
}
