/*
 * Builds one lightweight navigable entry for each link in a RentetorText and lets directional
 * input move between them. RefreshItems fills the group's item list from pooled link objects
 * whenever the text changes, children change or the rect resizes. OnMove snaps the input direction
 * and finds the closest other valid link, with optional wrap-around. If no link lies that way,
 * control goes to OnMoveOutside. Link entries are plain objects: they all report the text's
 * GameObject, and each one presents itself as a single-link source.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.GUI;
using Rentetor.Tools.GUI.Popups;
using Values;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    
    /// <summary>
    /// Makes each link in a RentetorText a navigable item, so a gamepad or keyboard can move
    /// between links and select them.
    /// </summary>
    public class RentetorTextLinksNavigableGroup : ANavigableGroup, INavigableMove
    {
        [SerializeField] protected RentetorText _text;
        /// <summary>
        /// Read through SafeGetOrDefault and passed to FindClosest as its wrap flag, so an unset
        /// reference uses the default value.
        /// </summary>
        [SerializeField] protected BoolValueRef _loop;

        private NavigableLinkPooler _linkPooler = null;
        /// <summary>
        /// Created on first use with 16 initial elements. RefreshItems frees through the raw field,
        /// so clearing an empty text never creates a pooler.
        /// </summary>
        private NavigableLinkPooler LinkPooler => _linkPooler ?? (_linkPooler = new NavigableLinkPooler(16));
        
        private Action _onTextChangeCallback = null;
        /// <summary>
        /// Cached so the same delegate instance is passed to the text when registering and
        /// unregistering.
        /// </summary>
        private Action OnTextChangeCallback => _onTextChangeCallback ?? (_onTextChangeCallback = OnTextChange);

        /// <summary>
        /// Registers after the base enable and unregisters before the base disable, so the callback
        /// is only live while the group is fully enabled.
        /// </summary>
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

        private void Register(bool toggle)
        {
            _text.RegisterUpdateCallback(this, OnTextChangeCallback, toggle);
        }

        /// <summary>
        /// Only acts when this group is in the context's stack. With no current selection it
        /// selects the first valid link. If no link lies in the move direction it hands off to
        /// OnMoveOutside. Otherwise it pops the current item, then selects the next one.
        /// </summary>
        public void OnMove(NavigationContext context)
        {
            if (!context.StackContains(this))
            {
                return;
            }
            
            Vector2 moveVector = context.AxisEventData.moveVector;
            INavigable currentSelection = context.Selected;
            // Snapped before use, so a diagonal stick input is reduced by NavigationUtility.ToGrid
            // before FindClosest compares directions.
            moveVector = NavigationUtility.ToGrid(moveVector, 1f);

            if (currentSelection == null)
            {
                if(TryGetFirstItem(context, ValidItems, out var first)) SelectItem(context, first);
                return;
            }


            if (!TryGetNext(context, ValidItems, currentSelection, moveVector, out var nextItem))
            {
                OnMoveOutside(context);
                return;
            }

            // The current selection is resolved to this group's own item, either directly or
            // through IsGroupElement, and only then popped from the context.
            if (TryGetIndex(context, Items, currentSelection, out var _, out var item))
            {
                context.Pop(item);
            }
            
            SelectItem(context, nextItem);
        }
        
        /// <summary>
        /// Returns false with next set to null when the source is null or the list is empty. The
        /// source, and the group item it maps to, are removed from the pooled list so FindClosest
        /// cannot return the starting point.
        /// </summary>
        private bool TryGetNext(NavigationContext context, List<INavigable> items, INavigable source, Vector2 moveVector, out INavigable next)
        {
            if (source == null || items.IsNullOrEmpty())
            {
                next = null;
                return false;
            }
            
            using (items.Pool(out var pooledItems))
            {
                pooledItems.Remove(source);
                if (TryGetIndex(context, Items, source, out var _, out var sourceItem))
                {
                    pooledItems.Remove(sourceItem);
                }
                
                next = NavigationUtility.FindClosest(source, pooledItems, moveVector, _loop.SafeGetOrDefault(), 0);
                return next != null;
            }
        }

        /// <summary>
        /// Given axis data, it first tries to continue the move from a selection outside this
        /// group, then from the previous selection. Failing both, it falls back to items.First()
        /// and succeeds only if that is non-null.
        /// </summary>
        protected override bool TryGetFirstItem(NavigationContext context, List<INavigable> items,  out INavigable firstItem)
        {
            AxisEventData axisEventData = context.AxisEventData;
            if (axisEventData != null)
            {
                var moveVector = axisEventData.moveVector;
                var selected = context.Selected;
                if (selected != null
                    && !selected.Match(this)
                    && TryGetNext(context, items, selected, moveVector, out firstItem))
                {
                    return true;
                }
                
                selected = context.PreviousSelected;
                if (selected != null
                    && !selected.Match(this)
                    && TryGetNext(context, items, selected, moveVector, out firstItem))
                {
                    return true;
                }
            }
            
            firstItem = items.First();
            return firstItem != null;
        }

        protected override bool TryGetNextItem(NavigationContext context, List<INavigable> items, INavigable selected, out INavigable next)
        {
            // Without axis data the search direction defaults to Vector2.right, so the item to the
            // right is preferred.
            return TryGetNext(context, items, selected, context.AxisEventData?.moveVector ?? Vector2.right, out next);
        }
        
        /// <summary>
        /// Child, size and text changes all only mark the items dirty. The rebuild happens in
        /// RefreshItems on the next read.
        /// </summary>
        protected void OnTransformChildrenChanged() => CallItemsDirty();
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            CallItemsDirty();
        }

        private void OnTextChange()
        {
            CallItemsDirty();
        }
        
        /// <summary>
        /// A missing text gives a count of 0, which clears the items and frees every pooled link.
        /// Otherwise the pooled links are resized to the count, and link i is bound to text link i.
        /// For example, 3 links give entries 0 to 2.
        /// </summary>
        protected override void RefreshItems(List<INavigable> items)
        {
            int linkCount = _text.Safe()?.LinkCount() ?? 0;
            if (linkCount <= 0)
            {
                items.Clear();
                _linkPooler?.FreeAll();
                return;
            }
            
            var linkPooler = LinkPooler;
            using (items.PoolCast<INavigable, NavigableLink>(out var links))
            {
                linkPooler.FreeOrGetCount(links, linkCount);
                for (int i = 0; i < linkCount; i++)
                {
                    var navigableLink = links[i];
                    if (!_text.TryGetLink(i, out var link))
                    {
                        // A link the text cannot return is still kept, but with no link string.
                        // IsInteractable then returns false, so the entry stays in the list
                        // without being selectable.
                        navigableLink.SetLink(null, default);
                        continue;
                    }
                    
                    navigableLink.SetLink(_text, link);
                }
                
                items.Clear();
                items.AddRange(links);
            }
        }

        /// <summary>
        /// A direct match wins. Otherwise IsGroupElement maps the element to this group's item, and
        /// that item's index is looked up.
        /// </summary>
        protected bool TryGetIndex(NavigationContext context, List<INavigable> items, INavigable element, out int index, out INavigable item)
        {
            item = element;
            index = items.IndexOf(element);
            if (index >= 0)
            {
                return true;
            }
            
            if (this.IsGroupElement(element, out item))
            {
                index = items.IndexOf(item);
                return index >= 0;
            }
            
            return false;
        }

        /// <summary>
        /// A pooled plain object, not a component, that stands for one link. Its gameObject is the
        /// text's own, so every link in a text shares one GameObject.
        /// </summary>
        private class NavigableLink : INavigable, IPoolable, IRectProvider, IPopupTrigger
        {
            public RentetorText Text { get; private set; }
            public LinkInfo LinkInfo { get; private set; }

            public void SetLink(RentetorText text, LinkInfo linkInfo)
            {
                Text = text;
                LinkInfo = linkInfo;
            }
            
            /// <summary>
            /// The rect spans from the link's start to its end through ExpandTo, and the method
            /// always reports success.
            /// </summary>
            public bool TryGetWorldRect(out Rect rect)
            {
                rect = new Rect((Vector2)LinkInfo.start, Vector2.zero)
                    .ExpandTo((Vector2)LinkInfo.end);
                return true;
            }

            public override string ToString()
            {
                return Text.GetName() + " -> " + LinkInfo.link;
            }

            /// <summary>
            /// Each entry behaves like a one-link text. The count follows IsInteractable, and
            /// position, camera and index are ignored, so any query returns this entry's own link.
            /// </summary>
            public int LinkCount() => IsInteractable.ToInt();
            public bool TryGetIntersectingLink(Vector3 position, Camera camera, out LinkInfo link)
            {
                return TryGetLink(out link);
            }

            public bool TryGetLink(int index, out LinkInfo link)
            {
                return TryGetLink(out link);
            }

            public bool TryGetLink(out LinkInfo link)
            {
                link = LinkInfo;
                return IsInteractable;
            }
            
            public UnityEngine.GameObject gameObject => Text.SafeGO();
            /// <summary>
            /// An entry counts as interactable only when its link string is non-empty, so a default
            /// LinkInfo is never selectable.
            /// </summary>
            public bool IsInteractable => !LinkInfo.link.IsNullOrEmpty();
            public bool IsActive() => Text.IsActiveAndEnabled();

            public void Prepare()
            {
            }

            /// <summary>
            /// Clears both values when the entry goes back to the pool, so a reused entry carries
            /// no stale text or link.
            /// </summary>
            public void ResetElement()
            {
                Text = default;
                LinkInfo = default;
            }
        }

        private class NavigableLinkPooler : Pooler<NavigableLink>
        {
            public NavigableLinkPooler(int initialCount) : base(initialCount)
            {
            }

            /// <summary>
            /// Takes an entry from the pool and binds it to the given text and link in one step.
            /// </summary>
            public NavigableLink Pool(RentetorText rentetorText, LinkInfo linkInfo)
            {
                NavigableLink element = Get();
                element.SetLink(rentetorText, linkInfo);
                return element;
            }

            protected override NavigableLink InstantiateElement()
            {
                return new NavigableLink();
            }
        }
    }
}
