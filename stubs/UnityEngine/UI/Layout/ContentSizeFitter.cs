// Stand-in for UnityEngine.UI.ContentSizeFitter (Unity's uGUI package): sizes its own RectTransform to
// its min or preferred layout size during the layout pass.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        private DrivenRectTransformTracker _tracker;

        protected ContentSizeFitter()
        {
        }

        public FitMode horizontalFit
        {
            get => m_HorizontalFit;
            set
            {
                if (m_HorizontalFit != value)
                {
                    m_HorizontalFit = value;
                    SetDirty();
                }
            }
        }

        public FitMode verticalFit
        {
            get => m_VerticalFit;
            set
            {
                if (m_VerticalFit != value)
                {
                    m_VerticalFit = value;
                    SetDirty();
                }
            }
        }

        private RectTransform rectTransform => transform as RectTransform;

        public virtual void SetLayoutHorizontal()
        {
            _tracker.Clear();
            Fit(0);
        }

        public virtual void SetLayoutVertical()
        {
            Fit(1);
        }

        private void Fit(int axis)
        {
            FitMode fit = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (fit == FitMode.Unconstrained)
            {
                return;
            }

            _tracker.Add(this, rectTransform, axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY);
            float size = fit == FitMode.MinSize
                ? LayoutUtility.GetMinSize(rectTransform, axis)
                : LayoutUtility.GetPreferredSize(rectTransform, axis);
            rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            _tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetDirty();
        }

        /// <summary>
        /// Unity's class also calls this from OnValidate in the editor. This stub does not override
        /// OnValidate, so editing the fit modes in the Inspector does not mark the layout for
        /// rebuild.
        /// </summary>
        protected void SetDirty()
        {
            if (IsActive())
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
        }
    }
}
