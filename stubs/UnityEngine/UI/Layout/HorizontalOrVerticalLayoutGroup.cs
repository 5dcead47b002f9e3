// Stand-in for UnityEngine.UI.HorizontalOrVerticalLayoutGroup, HorizontalLayoutGroup and
// VerticalLayoutGroup (Unity's uGUI package): children in a row or a column. Along the main axis each
// child gets its min size, then up to its preferred size as space allows, then a share of what is left
// by flexible size; across it, the inner size clamped between its min and (flexible ? all : preferred).
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ChildScaleWidth;
        [SerializeField] protected bool m_ChildScaleHeight;
        [SerializeField] protected bool m_ReverseArrangement;

        public float spacing
        {
            get => m_Spacing;
            set => SetProperty(ref m_Spacing, value);
        }

        public bool childForceExpandWidth
        {
            get => m_ChildForceExpandWidth;
            set => SetProperty(ref m_ChildForceExpandWidth, value);
        }

        public bool childForceExpandHeight
        {
            get => m_ChildForceExpandHeight;
            set => SetProperty(ref m_ChildForceExpandHeight, value);
        }

        public bool childControlWidth
        {
            get => m_ChildControlWidth;
            set => SetProperty(ref m_ChildControlWidth, value);
        }

        public bool childControlHeight
        {
            get => m_ChildControlHeight;
            set => SetProperty(ref m_ChildControlHeight, value);
        }

        public bool childScaleWidth
        {
            get => m_ChildScaleWidth;
            set => SetProperty(ref m_ChildScaleWidth, value);
        }

        public bool childScaleHeight
        {
            get => m_ChildScaleHeight;
            set => SetProperty(ref m_ChildScaleHeight, value);
        }

        public bool reverseArrangement
        {
            get => m_ReverseArrangement;
            set => SetProperty(ref m_ReverseArrangement, value);
        }

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
            bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool useScale = axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight;
            bool forceExpand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            bool acrossAxis = isVertical ^ (axis == 1);

            float totalMin = combinedPadding;
            float totalPreferred = combinedPadding;
            float totalFlexible = 0f;
            foreach (var child in rectChildren)
            {
                ChildSizes(child, axis, controlSize, forceExpand, out float min, out float preferred, out float flexible);
                // With child scale on, this stub multiplies only min and preferred by the child's
                // local scale, while uGUI multiplies the flexible size by it as well, so
                // totalFlexible and the later share of surplus can differ from uGUI.
                float scale = useScale ? child.localScale[axis] : 1f;
                if (acrossAxis)
                {
                    totalMin = Mathf.Max(min * scale + combinedPadding, totalMin);
                    totalPreferred = Mathf.Max(preferred * scale + combinedPadding, totalPreferred);
                    totalFlexible = Mathf.Max(flexible, totalFlexible);
                }
                else
                {
                    totalMin += min * scale + m_Spacing;
                    totalPreferred += preferred * scale + m_Spacing;
                    totalFlexible += flexible;
                }
            }

            if (!acrossAxis && rectChildren.Count > 0)
            {
                totalMin -= m_Spacing;
                totalPreferred -= m_Spacing;
            }

            totalPreferred = Mathf.Max(totalMin, totalPreferred);
            SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool useScale = axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight;
            bool forceExpand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float alignment = GetAlignmentOnAxis(axis);
            bool acrossAxis = isVertical ^ (axis == 1);
            int count = rectChildren.Count;

            if (acrossAxis)
            {
                float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
                for (int i = 0; i < count; i++)
                {
                    RectTransform child = rectChildren[i];
                    ChildSizes(child, axis, controlSize, forceExpand, out float min, out float preferred, out float flexible);
                    float scale = useScale ? child.localScale[axis] : 1f;
                    float required = Mathf.Clamp(innerSize, min, flexible > 0f ? size : preferred);
                    float start = GetStartOffset(axis, required * scale);
                    if (controlSize)
                    {
                        SetChildAlongAxisWithScale(child, axis, start, required, scale);
                    }
                    else
                    {
                        float offsetInCell = (required - child.sizeDelta[axis]) * alignment;
                        SetChildAlongAxisWithScale(child, axis, start + offsetInCell, scale);
                    }
                }

                return;
            }

            float pos = axis == 0 ? padding.left : padding.top;
            float flexibleMultiplier = 0f;
            float surplus = size - GetTotalPreferredSize(axis);
            if (surplus > 0f)
            {
                if (GetTotalFlexibleSize(axis) == 0f)
                {
                    pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
                }
                else
                {
                    flexibleMultiplier = surplus / GetTotalFlexibleSize(axis);
                }
            }

            float minToPreferred = 0f;
            if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
            {
                minToPreferred = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
            }

            for (int n = 0; n < count; n++)
            {
                RectTransform child = rectChildren[m_ReverseArrangement ? count - 1 - n : n];
                ChildSizes(child, axis, controlSize, forceExpand, out float min, out float preferred, out float flexible);
                float scale = useScale ? child.localScale[axis] : 1f;
                float childSize = Mathf.Lerp(min, preferred, minToPreferred) + flexible * flexibleMultiplier;
                if (controlSize)
                {
                    SetChildAlongAxisWithScale(child, axis, pos, childSize, scale);
                }
                else
                {
                    float offsetInCell = (childSize - child.sizeDelta[axis]) * alignment;
                    SetChildAlongAxisWithScale(child, axis, pos + offsetInCell, scale);
                }

                pos += childSize * scale + m_Spacing;
            }
        }

        private static void ChildSizes(RectTransform child, int axis, bool controlSize, bool forceExpand,
            out float min, out float preferred, out float flexible)
        {
            if (!controlSize)
            {
                min = child.sizeDelta[axis];
                preferred = min;
                flexible = 0f;
            }
            else
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }

            if (forceExpand)
            {
                flexible = Mathf.Max(flexible, 1f);
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup()
        {
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, false);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, false);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, false);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, false);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup()
        {
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, true);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, true);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, true);
        }
    }
}
