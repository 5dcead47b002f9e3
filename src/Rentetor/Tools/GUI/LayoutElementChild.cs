/*
 * Stands in for another RectTransform in a layout. Sizes are read from the assigned _child through
 * LayoutUtility, and layout passes are forwarded to the child's own ILayoutElement and
 * ILayoutGroup components. Parent layouts ignore this object whenever the child is missing or
 * inactive, or when every ILayoutIgnorer on the child ignores layout. Enabling, disabling and
 * changing the child or priority request a rebuild of this object's RectTransform so the parent
 * layout recomputes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
    /// <summary>
    /// Guarantees that the casts of transform to RectTransform below are not null.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElementChild : UIBehaviour, ILayoutElement, ILayoutGroup, ILayoutIgnorer
    {
        ///////////////////////////////////// FIELDS ///////////////////////////////
        [SerializeField]
        RectTransform _child;
        [SerializeField]
        int _layoutPriority;

        ///////////////////////////////////// METHODS ///////////////////////////////
        protected override void OnEnable()
        {
            base.OnEnable();
            (transform as RectTransform).SafeRequestRebuildLayout();
        }
        protected override void OnDisable()
        {
            (transform as RectTransform).SafeRequestRebuildLayout();
            base.OnDisable();
        }

        ///////////////////////////////////// PROPERTIES ///////////////////////////////
        public RectTransform Child { get => _child; set { _child = value; UpdateLayout(); } }
        public int LayoutPriority { get => _layoutPriority; set { _layoutPriority = value; UpdateLayout(); } }
        public bool ignoreLayout
        {
            get
            {
                var target = Child;
                if (target.IsNull()) { return true; }
                if (!target.gameObject.activeInHierarchy) { return true; }
                if (!ValidateTarget(target)) { return true; }
                // Pooled list of the child's ILayoutIgnorer components, disposed when the using
                // block ends.
                using (target.PoolComponents<ILayoutIgnorer>(false, out var layoutElements))
                {
                    // A child with no ignorer components is always laid out.
                    if (layoutElements.Count == 0) { return false; }
                    foreach (var layoutElement in layoutElements)
                    {
                        // One non-ignoring component is enough to keep the child in layout; for
                        // example, one ignorer reporting false and one reporting true give false.
                        if (!layoutElement.ignoreLayout)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
        }
        public float minWidth
        {
            get
            {
                // Reports 0 without a child; ignoreLayout is then true, so parent layout groups
                // skip this element anyway.
                if (!ValidateTarget(Child)) { return 0; }
                // LayoutUtility combines all layout elements on the child, taking the
                // highest-priority non-negative value.
                return LayoutUtility.GetMinWidth(Child);
            }
        }
        public float preferredWidth
        {
            get
            {
                if (!ValidateTarget(Child)) { return 0; }
                return LayoutUtility.GetPreferredWidth(Child);
            }
        }
        public float flexibleWidth
        {
            get
            {
                if (!ValidateTarget(Child)) { return 0; }
                return LayoutUtility.GetFlexibleWidth(Child);
            }
        }
        public float minHeight
        {
            get
            {
                if (!ValidateTarget(Child)) { return 0; }
                return LayoutUtility.GetMinHeight(Child);
            }
        }
        public float preferredHeight
        {
            get
            {
                if (!ValidateTarget(Child)) { return 0; }
                return LayoutUtility.GetPreferredHeight(Child);
            }
        }
        public float flexibleHeight
        {
            get
            {
                if (!ValidateTarget(Child)) { return 0; }
                return LayoutUtility.GetFlexibleHeight(Child);
            }
        }
        public int layoutPriority
        {
            // Routed through LayoutPriority so that writes through the interface also request a
            // rebuild.
            get => LayoutPriority;
            set => LayoutPriority = value;
        }

        public void CalculateLayoutInputHorizontal()
        {
            if (ValidateTarget(Child))
            {
                // The pooled list is filled by GetComponents, and each of the child's layout
                // elements then computes its input as part of this element's pass.
                using (var layoutElements = Child.PoolComponents<ILayoutElement>())
                {
                    var elements = layoutElements.List;
                    Child.GetComponents(elements);
                    foreach (var layoutElement in elements)
                    {
                        layoutElement.CalculateLayoutInputHorizontal();
                    }
                }
            }
        }
        public void CalculateLayoutInputVertical()
        {
            if (ValidateTarget(Child))
            {
                using (var layoutElements = Child.PoolComponents<ILayoutElement>())
                {
                    var elements = layoutElements.List;
                    Child.GetComponents(elements);
                    foreach (var layoutElement in elements)
                    {
                        layoutElement.CalculateLayoutInputVertical();
                    }
                }
            }
        }

        public void SetLayoutHorizontal()
        {
            if (ValidateTarget(Child))
            {
                // Forwards the set pass to the child's layout groups, so the child arranges its
                // own children during this object's pass.
                using (var layoutGroups = Child.PoolComponents<ILayoutGroup>())
                {
                    var layouts = layoutGroups.List;
                    Child.GetComponents(layouts);
                    foreach (var layout in layouts)
                    {
                        layout.SetLayoutHorizontal();
                    }
                }
            }
        }

        public void SetLayoutVertical()
        {
            if (ValidateTarget(Child))
            {
                using (var layoutGroups = Child.PoolComponents<ILayoutGroup>())
                {
                    var layouts = layoutGroups.List;
                    Child.GetComponents(layouts);
                    foreach (var layout in layouts)
                    {
                        layout.SetLayoutVertical();
                    }
                }
            }
        }

        ////////////// UTILITIES //////////////
        void UpdateLayout() => (transform as RectTransform).SafeRequestRebuildLayout();
        /// <summary>
        /// Null check shared by every size getter and every forwarded pass.
        /// </summary>
        bool ValidateTarget(RectTransform target) => target.IsNotNull();
        /// <summary>
        /// True when there is no target or when the target's parent is this transform.
        /// </summary>
        bool IsTargetDirectChild(RectTransform target) => target.IsNull() || transform == target.parent;
    }
}
