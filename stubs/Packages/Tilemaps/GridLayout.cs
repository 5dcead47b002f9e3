// Stand-in for UnityEngine.GridLayout and UnityEngine.Grid (Unity's Grid module): rectangular cell layout
// (cell = local position / (cellSize + cellGap)), with local <-> world through the component's Transform.
// A Tilemap takes its cell size and gap from the Grid it sits under.
namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        public enum CellLayout
        {
            Rectangle = 0,
            Hexagon = 1,
            Isometric = 2,
            IsometricZAsY = 3,
        }

        public enum CellSwizzle
        {
            XYZ = 0,
            XZY = 1,
            YXZ = 2,
            YZX = 3,
            ZXY = 4,
            ZYX = 5,
        }

        public Vector3 cellSize => GetCellSize();

        public Vector3 cellGap => GetCellGap();

        public CellLayout cellLayout => GetCellLayout();

        public CellSwizzle cellSwizzle => GetCellSwizzle();

        // A layout under a Grid (a Tilemap) uses the Grid's settings.
        internal virtual Vector3 GetCellSize() => LayoutGrid(out Grid grid) ? grid.cellSize : new Vector3(1f, 1f, 0f);

        internal virtual Vector3 GetCellGap() => LayoutGrid(out Grid grid) ? grid.cellGap : Vector3.zero;

        internal virtual CellLayout GetCellLayout() => LayoutGrid(out Grid grid) ? grid.cellLayout : CellLayout.Rectangle;

        internal virtual CellSwizzle GetCellSwizzle() => LayoutGrid(out Grid grid) ? grid.cellSwizzle : CellSwizzle.XYZ;

        private bool LayoutGrid(out Grid grid)
        {
            grid = GetComponentInParent<Grid>();
            return grid != null;
        }

        // Size of one step between cells on each axis; an axis with no size counts as 1 so it maps through.
        private Vector3 Pitch()
        {
            Vector3 pitch = cellSize + cellGap;
            if (pitch.x == 0f)
            {
                pitch.x = 1f;
            }
            if (pitch.y == 0f)
            {
                pitch.y = 1f;
            }
            if (pitch.z == 0f)
            {
                pitch.z = 1f;
            }
            return pitch;
        }

        /// <summary>
        /// Every cellLayout here converts as Rectangle and cellSwizzle is never applied. Unity's
        /// GridLayout places Hexagon and Isometric cells differently and reorders the axes by the
        /// swizzle before converting.
        /// </summary>
        public Vector3 CellToLocalInterpolated(Vector3 cellPosition) => Vector3.Scale(cellPosition, Pitch());

        public Vector3 LocalToCellInterpolated(Vector3 localPosition)
        {
            Vector3 pitch = Pitch();
            return new Vector3(localPosition.x / pitch.x, localPosition.y / pitch.y, localPosition.z / pitch.z);
        }

        public Vector3 CellToLocal(Vector3Int cellPosition) => CellToLocalInterpolated(cellPosition);

        public Vector3Int LocalToCell(Vector3 localPosition) => Vector3Int.FloorToInt(LocalToCellInterpolated(localPosition));

        public Vector3 LocalToWorld(Vector3 localPosition) => transform.TransformPoint(localPosition);

        public Vector3 WorldToLocal(Vector3 worldPosition) => transform.InverseTransformPoint(worldPosition);

        public Vector3 CellToWorld(Vector3Int cellPosition) => LocalToWorld(CellToLocal(cellPosition));

        public Vector3Int WorldToCell(Vector3 worldPosition) => LocalToCell(WorldToLocal(worldPosition));

        public Vector3 GetLayoutCellCenter() => new Vector3(0.5f, 0.5f, 0f);

        public Bounds GetBoundsLocal(Vector3Int cellPosition)
        {
            Vector3 min = CellToLocal(cellPosition);
            return new Bounds(min + Vector3.Scale(cellSize, new Vector3(0.5f, 0.5f, 0.5f)), cellSize);
        }
    }

    public sealed class Grid : GridLayout
    {
        [SerializeField]
        private Vector3 m_CellSize = new Vector3(1f, 1f, 0f);
        [SerializeField]
        private Vector3 m_CellGap = Vector3.zero;
        [SerializeField]
        private CellLayout m_CellLayout = CellLayout.Rectangle;
        [SerializeField]
        private CellSwizzle m_CellSwizzle = CellSwizzle.XYZ;

        public new Vector3 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }

        public new Vector3 cellGap
        {
            get => m_CellGap;
            set => m_CellGap = value;
        }

        public new CellLayout cellLayout
        {
            get => m_CellLayout;
            set => m_CellLayout = value;
        }

        public new CellSwizzle cellSwizzle
        {
            get => m_CellSwizzle;
            set => m_CellSwizzle = value;
        }

        internal override Vector3 GetCellSize() => m_CellSize;

        internal override Vector3 GetCellGap() => m_CellGap;

        internal override CellLayout GetCellLayout() => m_CellLayout;

        internal override CellSwizzle GetCellSwizzle() => m_CellSwizzle;

        public Vector3 GetCellCenterLocal(Vector3Int position) => CellToLocalInterpolated(position + GetLayoutCellCenter());

        public Vector3 GetCellCenterWorld(Vector3Int position) => LocalToWorld(GetCellCenterLocal(position));
    }
}
