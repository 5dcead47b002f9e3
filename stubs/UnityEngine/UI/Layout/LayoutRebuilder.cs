// Stand-in for UnityEngine.UI.LayoutRebuilder (Unity's uGUI package): the auto layout pass over a
// RectTransform subtree. Sizes are gathered bottom-up (CalculateLayoutInputHorizontal/Vertical on the
// ILayoutElement components), then applied top-down (SetLayoutHorizontal/Vertical on the
// ILayoutController components, self controllers before groups), widths first, then heights.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class LayoutRebuilder : ICanvasElement
    {
        private readonly RectTransform _toRebuild;

        private LayoutRebuilder(RectTransform controller)
        {
            _toRebuild = controller;
        }

        public Transform transform => _toRebuild;

        public bool IsDestroyed()
        {
            return _toRebuild == null;
        }

        public void Rebuild(CanvasUpdate executing)
        {
            if (executing == CanvasUpdate.Layout)
            {
                RebuildNow(_toRebuild);
            }
        }

        /// <summary>
        /// Empty here, whereas uGUI returns the rebuilder to a shared pool.
        /// </summary>
        public void LayoutComplete()
        {
        }

        public void GraphicUpdateComplete()
        {
        }

        public override bool Equals(object obj)
        {
            return obj is LayoutRebuilder other && ReferenceEquals(other._toRebuild, _toRebuild);
        }

        public override int GetHashCode()
        {
            return _toRebuild != null ? _toRebuild.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return "(Layout Rebuilder for) " + _toRebuild;
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            RebuildNow(layoutRoot);
        }

        // Queues the layout root of rect (the topmost of the unbroken chain of layout groups above
        // it) for the next layout pass.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null || rect.gameObject == null)
            {
                return;
            }

            RectTransform root = rect;
            while (root.parent is RectTransform parent && HasActive<ILayoutGroup>(parent))
            {
                root = parent;
            }

            // uGUI stops here unless rect has an active and enabled ILayoutController, while this
            // stub also queues a rect that has only an active ILayoutElement.
            if (root == rect && !HasActive<ILayoutController>(rect) && !HasActive<ILayoutElement>(rect))
            {
                return;
            }

            CanvasUpdateRegistry.TryRegisterCanvasElementForLayoutRebuild(new LayoutRebuilder(root));
        }

        private static void RebuildNow(RectTransform root)
        {
            if (root == null || !root.gameObject.activeInHierarchy)
            {
                return;
            }

            Calculate(root, e => e.CalculateLayoutInputHorizontal());
            Control(root, c => c.SetLayoutHorizontal());
            Calculate(root, e => e.CalculateLayoutInputVertical());
            Control(root, c => c.SetLayoutVertical());
        }

        // Children first, so a group sees its children's sizes.
        private static void Calculate(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy)
            {
                return;
            }

            // Descends into every child, unlike uGUI, which descends only where rect has an active
            // ILayoutElement or any ILayoutGroup component.
            for (int i = 0; i < rect.childCount; i++)
            {
                Calculate(rect.GetChild(i) as RectTransform, action);
            }

            foreach (var element in Active<ILayoutElement>(rect))
            {
                action(element);
            }
        }

        // This rect's controllers first (self controllers, then the others), then the children.
        private static void Control(RectTransform rect, Action<ILayoutController> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy)
            {
                return;
            }

            var controllers = Active<ILayoutController>(rect);
            foreach (var controller in controllers)
            {
                if (controller is ILayoutSelfController)
                {
                    action(controller);
                }
            }

            foreach (var controller in controllers)
            {
                if (!(controller is ILayoutSelfController))
                {
                    action(controller);
                }
            }

            // Always descends, unlike uGUI, which visits the children only where rect has an
            // active ILayoutController.
            for (int i = 0; i < rect.childCount; i++)
            {
                Control(rect.GetChild(i) as RectTransform, action);
            }
        }

        private static List<T> Active<T>(Component target)
        {
            var found = new List<T>();
            target.GetComponents(found);
            found.RemoveAll(c => c is Behaviour behaviour && !behaviour.isActiveAndEnabled);
            return found;
        }

        private static bool HasActive<T>(Component target)
        {
            return Active<T>(target).Count > 0;
        }
    }
}
