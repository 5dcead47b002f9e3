// Stand-in for UnityEngine.UI.LayoutGroup (Unity's uGUI package): the base of the layout groups, which
// place their active, non-ignored child RectTransforms during the layout pass.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        protected DrivenRectTransformTracker m_Tracker;

        private readonly List<RectTransform> _rectChildren = new List<RectTransform>();
        private Vector2 _totalMinSize;
        private Vector2 _totalPreferredSize;
        private Vector2 _totalFlexibleSize;

        public RectOffset padding
        {
            get => m_Padding;
            set => SetProperty(ref m_Padding, value);
        }

        public TextAnchor childAlignment
        {
            get => m_ChildAlignment;
            set => SetProperty(ref m_ChildAlignment, value);
        }

        protected RectTransform rectTransform => transform as RectTransform;

        protected List<RectTransform> rectChildren => _rectChildren;

        public virtual float minWidth => GetTotalMinSize(0);
        public virtual float preferredWidth => GetTotalPreferredSize(0);
        public virtual float flexibleWidth => GetTotalFlexibleSize(0);
        public virtual float minHeight => GetTotalMinSize(1);
        public virtual float preferredHeight => GetTotalPreferredSize(1);
        public virtual float flexibleHeight => GetTotalFlexibleSize(1);
        public virtual int layoutPriority => 0;

        // Collects the children to lay out: active RectTransforms without an active ILayoutIgnorer
        // that asks to be ignored.
        public virtual void CalculateLayoutInputHorizontal()
        {
            _rectChildren.Clear();
            var ignorers = new List<ILayoutIgnorer>();
            for (int i = 0; i < rectTransform.childCount; i++)
            {
                if (!(rectTransform.GetChild(i) is RectTransform child) || !child.gameObject.activeInHierarchy)
                {
                    continue;
                }

                child.GetComponents(ignorers);
                bool ignored = false;
                // With several ILayoutIgnorer components on one child, any enabled one that asks
                // to be ignored drops the child here, whereas uGUI keeps the child as soon as one
                // of them does not ask to be ignored.
                foreach (var ignorer in ignorers)
                {
                    if (ignorer is Behaviour behaviour && !behaviour.isActiveAndEnabled)
                    {
                        continue;
                    }

                    if (ignorer.ignoreLayout)
                    {
                        ignored = true;
                        break;
                    }
                }

                if (!ignored)
                {
                    _rectChildren.Add(child);
                }
            }

            m_Tracker.Clear();
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        protected float GetTotalMinSize(int axis) => _totalMinSize[axis];

        protected float GetTotalPreferredSize(int axis) => _totalPreferredSize[axis];

        protected float GetTotalFlexibleSize(int axis) => _totalFlexibleSize[axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            _totalMinSize[axis] = totalMin;
            _totalPreferredSize[axis] = totalPreferred;
            _totalFlexibleSize[axis] = totalFlexible;
        }

        // 0 for left/top, 0.5 for the middle, 1 for right/bottom.
        protected float GetAlignmentOnAxis(int axis)
        {
            int anchor = (int)m_ChildAlignment;
            return axis == 0 ? anchor % 3 * 0.5f : anchor / 3 * 0.5f;
        }

        // Where content needing requiredSpaceWithoutPadding starts, from the left or top edge.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float availableSpace = rectTransform.rect.size[axis];
            float surplus = availableSpace - requiredSpace;
            return (axis == 0 ? padding.left : padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        // Places the child at pos from the left (axis 0) or top (axis 1) edge, keeping its size.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            SetChildAlongAxisWithScale(rect, axis, pos, 1f);
        }

        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float scaleFactor)
        {
            if (rect == null)
            {
                return;
            }

            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors
                | (axis == 0 ? DrivenTransformProperties.AnchoredPositionX : DrivenTransformProperties.AnchoredPositionY));
            SetTopLeftAnchors(rect);
            Vector2 anchored = rect.anchoredPosition;
            float size = rect.sizeDelta[axis];
            anchored[axis] = axis == 0
                ? pos + size * rect.pivot[axis] * scaleFactor
                : -pos - size * (1f - rect.pivot[axis]) * scaleFactor;
            rect.anchoredPosition = anchored;
        }

        // Places the child at pos from the left (axis 0) or top (axis 1) edge with the given size.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            SetChildAlongAxisWithScale(rect, axis, pos, size, 1f);
        }

        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float size, float scaleFactor)
        {
            if (rect == null)
            {
                return;
            }

            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | (axis == 0
                ? DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.SizeDeltaX
                : DrivenTransformProperties.AnchoredPositionY | DrivenTransformProperties.SizeDeltaY));
            SetTopLeftAnchors(rect);
            Vector2 sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            Vector2 anchored = rect.anchoredPosition;
            anchored[axis] = axis == 0
                ? pos + size * rect.pivot[axis] * scaleFactor
                : -pos - size * (1f - rect.pivot[axis]) * scaleFactor;
            rect.anchoredPosition = anchored;
        }

        private static void SetTopLeftAnchors(RectTransform rect)
        {
            var topLeft = new Vector2(0f, 1f);
            if (rect.anchorMin != topLeft)
            {
                rect.anchorMin = topLeft;
            }

            if (rect.anchorMax != topLeft)
            {
                rect.anchorMax = topLeft;
            }
        }

        private bool isRootLayoutGroup
        {
            get
            {
                Transform parent = transform.parent;
                return parent == null || parent.GetComponent<ILayoutGroup>() == null;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (isRootLayoutGroup)
            {
                SetDirty();
            }
        }

        protected virtual void OnTransformChildrenChanged()
        {
            SetDirty();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            SetDirty();
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
            {
                return;
            }

            currentValue = newValue;
            SetDirty();
        }

        // Queues a layout pass; during one, waits for the next frame.
        protected void SetDirty()
        {
            if (!IsActive())
            {
                return;
            }

            if (!CanvasUpdateRegistry.IsRebuildingLayout())
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
            else
            {
                StartCoroutine(DelayedSetDirty(rectTransform));
            }
        }

        private IEnumerator DelayedSetDirty(RectTransform rect)
        {
            yield return null;
            LayoutRebuilder.MarkLayoutForRebuild(rect);
        }
    }
}
