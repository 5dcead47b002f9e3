// Stand-in for UnityEngine.UI.GridLayoutGroup (Unity's uGUI package): children in equal cells, filled
// row by row (or column by column) from a start corner.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner
        {
            UpperLeft = 0,
            UpperRight = 1,
            LowerLeft = 2,
            LowerRight = 3
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        protected GridLayoutGroup()
        {
        }

        public Corner startCorner
        {
            get => m_StartCorner;
            set => SetProperty(ref m_StartCorner, value);
        }

        public Axis startAxis
        {
            get => m_StartAxis;
            set => SetProperty(ref m_StartAxis, value);
        }

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => SetProperty(ref m_CellSize, value);
        }

        public Vector2 spacing
        {
            get => m_Spacing;
            set => SetProperty(ref m_Spacing, value);
        }

        public Constraint constraint
        {
            get => m_Constraint;
            set => SetProperty(ref m_Constraint, value);
        }

        public int constraintCount
        {
            get => m_ConstraintCount;
            // Only this setter keeps the count at 1 or more. Unity's class also reapplies the
            // setter from OnValidate in the editor. This stub does not, so a serialized value
            // below 1 reaches the divisions below as it is.
            set => SetProperty(ref m_ConstraintCount, Mathf.Max(1, value));
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int count = rectChildren.Count;
            int minColumns;
            int preferredColumns;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                minColumns = preferredColumns = m_ConstraintCount;
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                minColumns = preferredColumns = Mathf.CeilToInt(count / (float)m_ConstraintCount - 0.001f);
            }
            else
            {
                minColumns = 1;
                preferredColumns = Mathf.CeilToInt(Mathf.Sqrt(count));
            }

            SetLayoutInputForAxis(
                padding.horizontal + (m_CellSize.x + m_Spacing.x) * minColumns - m_Spacing.x,
                padding.horizontal + (m_CellSize.x + m_Spacing.x) * preferredColumns - m_Spacing.x,
                -1f, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int count = rectChildren.Count;
            int rows;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                rows = Mathf.CeilToInt(count / (float)m_ConstraintCount - 0.001f);
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                rows = m_ConstraintCount;
            }
            else
            {
                rows = Mathf.CeilToInt(count / (float)ColumnsThatFit());
            }

            float space = padding.vertical + (m_CellSize.y + m_Spacing.y) * rows - m_Spacing.y;
            SetLayoutInputForAxis(space, space, -1f, 1);
        }

        // Sizes on the horizontal pass; positions on the vertical pass, once the width is known.
        public override void SetLayoutHorizontal()
        {
            foreach (var child in rectChildren)
            {
                m_Tracker.Add(this, child, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
                child.anchorMin = Vector2.up;
                child.anchorMax = Vector2.up;
                child.sizeDelta = m_CellSize;
            }
        }

        public override void SetLayoutVertical()
        {
            int count = rectChildren.Count;
            Vector2 size = rectTransform.rect.size;
            int columns;
            int rows;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                columns = m_ConstraintCount;
                rows = Mathf.Max(1, Mathf.CeilToInt(count / (float)columns - 0.001f));
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                rows = m_ConstraintCount;
                columns = Mathf.Max(1, Mathf.CeilToInt(count / (float)rows - 0.001f));
            }
            else
            {
                // When placing cells, Unity's class takes an unlimited column or row count where
                // cell size plus spacing on that axis is zero or less. ColumnsThatFit and
                // RowsThatFit here divide without that check.
                columns = ColumnsThatFit();
                rows = RowsThatFit(size.y);
            }

            int perMainAxis;
            if (m_StartAxis == Axis.Horizontal)
            {
                perMainAxis = columns;
                columns = Mathf.Clamp(columns, 1, Mathf.Max(1, count));
                rows = Mathf.Clamp(rows, 1, Mathf.Max(1, Mathf.CeilToInt(count / (float)perMainAxis)));
            }
            else
            {
                perMainAxis = rows;
                rows = Mathf.Clamp(rows, 1, Mathf.Max(1, count));
                columns = Mathf.Clamp(columns, 1, Mathf.Max(1, Mathf.CeilToInt(count / (float)perMainAxis)));
            }

            var required = new Vector2(
                columns * m_CellSize.x + (columns - 1) * m_Spacing.x,
                rows * m_CellSize.y + (rows - 1) * m_Spacing.y);
            var start = new Vector2(GetStartOffset(0, required.x), GetStartOffset(1, required.y));
            bool fromRight = (int)m_StartCorner % 2 == 1;
            bool fromBottom = (int)m_StartCorner / 2 == 1;

            for (int i = 0; i < count; i++)
            {
                int x;
                int y;
                if (m_StartAxis == Axis.Horizontal)
                {
                    x = i % perMainAxis;
                    y = i / perMainAxis;
                }
                else
                {
                    x = i / perMainAxis;
                    y = i % perMainAxis;
                }

                if (fromRight)
                {
                    x = columns - 1 - x;
                }

                if (fromBottom)
                {
                    y = rows - 1 - y;
                }

                SetChildAlongAxis(rectChildren[i], 0, start.x + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, start.y + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }

        private int ColumnsThatFit()
        {
            float width = rectTransform.rect.width;
            return Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        private int RowsThatFit(float height)
        {
            return Mathf.Max(1, Mathf.FloorToInt((height - padding.vertical + m_Spacing.y + 0.001f) / (m_CellSize.y + m_Spacing.y)));
        }
    }
}
