// Stand-in for UnityEngine.UI.LayoutElement (Unity's uGUI package): sizes set by hand for the layout
// system (-1 leaves a size to the other layout elements), with priority 1.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [ExecuteAlways]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;
        [SerializeField] private float m_FlexibleWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;
        [SerializeField] private int m_LayoutPriority = 1;

        protected LayoutElement()
        {
        }

        public virtual bool ignoreLayout
        {
            get => m_IgnoreLayout;
            set => Set(ref m_IgnoreLayout, value);
        }

        public virtual float minWidth
        {
            get => m_MinWidth;
            set => Set(ref m_MinWidth, value);
        }

        public virtual float minHeight
        {
            get => m_MinHeight;
            set => Set(ref m_MinHeight, value);
        }

        public virtual float preferredWidth
        {
            get => m_PreferredWidth;
            set => Set(ref m_PreferredWidth, value);
        }

        public virtual float preferredHeight
        {
            get => m_PreferredHeight;
            set => Set(ref m_PreferredHeight, value);
        }

        public virtual float flexibleWidth
        {
            get => m_FlexibleWidth;
            set => Set(ref m_FlexibleWidth, value);
        }

        public virtual float flexibleHeight
        {
            get => m_FlexibleHeight;
            set => Set(ref m_FlexibleHeight, value);
        }

        public virtual int layoutPriority
        {
            get => m_LayoutPriority;
            set => Set(ref m_LayoutPriority, value);
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnTransformParentChanged()
        {
            SetDirty();
        }

        protected override void OnDisable()
        {
            SetDirty();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            SetDirty();
        }

        protected override void OnBeforeTransformParentChanged()
        {
            SetDirty();
        }

        protected void SetDirty()
        {
            if (IsActive())
            {
                LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
            }
        }

        private void Set<T>(ref T field, T value)
        {
            if (field.Equals(value))
            {
                return;
            }

            field = value;
            SetDirty();
        }
    }
}
