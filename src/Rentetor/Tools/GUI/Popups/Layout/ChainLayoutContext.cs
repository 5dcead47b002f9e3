/*
 * Tracks the chain of anchor rects that popups were opened from, so strategies know where the
 * current popup hangs and what placed the earlier ones. PopupsLayoutChain pushes a prev/popup pair
 * when a popup is added and pops it when it is removed. A getter sets CurrentStrategy, then
 * ApplyStrategy applies it and records it against the newest entry, which TryGetPreviousStrategy
 * later reads back. The private Pop keeps the chain and the three maps consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    public class ChainLayoutContext : ILayoutContext
    {
        public IPopupLayoutElement Popup { get; private set; }
        public ILayoutStrategy CurrentStrategy { get; set; }

        /// <summary>
        /// Prev rects in push order; the last one is the anchor of the popup being laid out.
        /// </summary>
        private List<RectTransform> _chain;

        /// <summary>
        /// Strategy applied while each entry was last in the chain; _popups mirrors _prevs so that
        /// truncation can clear both sides.
        /// </summary>
        private Dictionary<RectTransform, ILayoutStrategy> _strategies;
        private Dictionary<IPopupLayoutElement, RectTransform> _prevs;
        private Dictionary<RectTransform, IPopupLayoutElement> _popups;

        public void FillComponents<T>(List<T> components)
        {
            Chain.Last().FillComponentsInParent(false, components);
        }

        private List<RectTransform> Chain
            => _chain ??= new List<RectTransform>();

        private Dictionary<RectTransform, ILayoutStrategy> Strategies
            => _strategies ??= new Dictionary<RectTransform, ILayoutStrategy>();

        private Dictionary<IPopupLayoutElement, RectTransform> Prevs
            => _prevs ??= new Dictionary<IPopupLayoutElement, RectTransform>();

        private Dictionary<RectTransform, IPopupLayoutElement> Popups
            => _popups ??= new Dictionary<RectTransform, IPopupLayoutElement>();

        private RectTransform Constraint { get; set; }

        internal ChainLayoutContext(RectTransform constraint)
        {
            Constraint = constraint;
        }

        /// <summary>
        /// Scans from newest to oldest and returns the first recorded strategy, skipping entries
        /// whose layout failed; an empty chain, or one with nothing recorded, gives false and null.
        /// </summary>
        public bool TryGetPreviousStrategy(out ILayoutStrategy strategy)
        {
            Dictionary<RectTransform, ILayoutStrategy> strategies = Strategies;

            for (int i = Chain.Count - 1; i >= 0; i--)
            {
                RectTransform entry = Chain[i];
                if (strategies.TryGetValue(entry, out strategy))
                    return true;
            }

            strategy = null;
            return false;
        }

        /// <summary>
        /// Pop(prev) first truncates any earlier branch through prev: with chain [A, B, C], Push(B,
        /// p) leaves [A], then appends B to give [A, B].
        /// </summary>
        public void Push(RectTransform prev, IPopupLayoutElement popup)
        {
            Pop(prev);
            Popup = popup;
            Prevs[popup] = prev;
            Popups[prev] = popup;
            Chain.Add(prev);

            Debug.Log(
                $"[LayoutContext]Push [Prev={prev.name}][Popup={popup}]\n" +
                "Chain :\n" +
                Chain.Select(rect => $"{rect.name}[{Strategies.SafeGetValue(rect, null)}]").Join("\n"),
                prev
            );
        }

        /// <summary>
        /// Returns null when the popup isn't registered; the popup key is removed again because
        /// Pop(prev) returns early if prev has already left the chain.
        /// </summary>
        public RectTransform Pop(IPopupLayoutElement popup)
        {
            Dictionary<IPopupLayoutElement, RectTransform> prevs = Prevs;

            if (!prevs.TryGetValue(popup, out RectTransform prev))
                return prev;

            Pop(prev);
            prevs.Remove(popup);
            return prev;
        }

        /// <summary>
        /// Needs a chosen CurrentStrategy and a non-empty chain; the strategy is recorded against
        /// the newest entry only after layout, and CurrentStrategy is cleared on both exits.
        /// </summary>
        public void ApplyStrategy()
        {
            CurrentStrategy.ApplyLayout(this);

            RectTransform lastEntry = Chain.Last();

            if (lastEntry.IsNull())
            {
                CurrentStrategy = null;
                return;
            }
            
            Strategies[lastEntry] = CurrentStrategy;

            Debug.Log(
                $"[LayoutContext]Apply Strategy {CurrentStrategy} to {Popup}\n" +
                "Chain :\n" +
                Chain.Select(rect => $"{rect.name}[{Strategies.SafeGetValue(rect, null)}]").Join("\n"),
                lastEntry
            );
            
            CurrentStrategy = null;
        }

        public void Reset()
        {
            Chain.Clear();
            Strategies.Clear();
            Prevs.Clear();
            Popups.Clear();
        }

        public Rect GetPreviousRect()
            => Chain.Last().GetWorldRect();

        /// <summary>
        /// Unit scale when the last entry is a null reference; an empty chain still throws from
        /// Last.
        /// </summary>
        public Vector2 GetScale()
            => Chain.Last()?.lossyScale ?? Vector3.one;

        /// <summary>
        /// With no constraint, every rect counts as valid.
        /// </summary>
        public bool IsValid(Rect worldRect)
        {
            if (!TryGetConstraintRect(out Rect constraintRect))
                return true;

            return constraintRect.Contains(worldRect);
        }

        public bool TryGetConstraintRect(out Rect constraintRect)
        {
            RectTransform constraint = Constraint;

            if (constraint.IsNull())
            {
                constraintRect = default;
                return false;
            }

            constraintRect = constraint.GetWorldRect();
            return true;
        }

        /// <summary>
        /// Takes entries off the tail, dropping each one's strategy and mappings, and stops once
        /// entry itself is gone; an entry not in the chain changes nothing.
        /// </summary>
        private void Pop(RectTransform entry)
        {
            List<RectTransform> chain = Chain;

            if (!chain.Contains(entry))
                return;
            
            Dictionary<IPopupLayoutElement, RectTransform> prevs = Prevs;
            Dictionary<RectTransform, IPopupLayoutElement> popups = Popups;

            for (int i = chain.Count - 1; i >= 0; i--)
            {
                RectTransform rectTransform = chain.RemoveAtAndGet(i);
                Strategies.Remove(rectTransform);

                if (popups.TryGetValue(rectTransform, out IPopupLayoutElement popup))
                {
                    popups.Remove(rectTransform);
                    prevs.Remove(popup);
                }

                if (rectTransform == entry)
                {
                    Debug.Log(
                        $"[LayoutContext]Pop {entry.name}\n" +
                        "Chain :\n" +
                        chain.Select(r => $"{r.name}[{Strategies.SafeGetValue(r, null)}]").Join("\n"),
                        rectTransform
                    );
                    break;
                }
            }
        }
    }
}
