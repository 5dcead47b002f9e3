// Stand-in for UnityEngine.Tilemaps.Tilemap (Unity's Tilemap module): tiles per cell with the tile data the
// tilemap keeps for each (sprite, colour, transform, flags) and per-cell animation. A colour or transform set on a
// cell sticks unless the cell's flags lock it to the tile's own. Animations advance with the game clock after
// LateUpdate while the tilemap is active and enabled: frame = time * animationFrameRate * animationSpeed, looping,
// or held on the last frame with LoopOnce, frozen with PauseAnimation.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class Tilemap : GridLayout
    {
        public enum Orientation
        {
            XY = 0,
            XZ = 1,
            YX = 2,
            YZ = 3,
            ZX = 4,
            ZY = 5,
            Custom = 6,
        }

        [Serializable]
        private sealed class Cell
        {
            public Vector3Int Position;
            public TileBase Tile;
            public Sprite Sprite;
            public Color Color = Color.white;
            public Matrix4x4 Transform = Matrix4x4.identity;
            public TileFlags Flags;
            public GameObject GameObject;
            public Tile.ColliderType ColliderType;
            public Sprite[] AnimatedSprites;
            public float AnimationSpeed = 1f;
            public float AnimationTime;
            public TileAnimationFlags AnimationFlags;
        }

        // The cells are kept in a serialized list (so Instantiate copies them) and looked up through an index.
        [SerializeField]
        private List<Cell> m_Cells = new List<Cell>();
        [NonSerialized]
        private Dictionary<Vector3Int, Cell> _index;
        [NonSerialized]
        private ITilemap _view;

        [SerializeField]
        private Vector3Int m_Origin;
        [SerializeField]
        private Vector3Int m_Size;
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private Vector3 m_TileAnchor = new Vector3(0.5f, 0.5f, 0f);
        [SerializeField]
        private Orientation m_Orientation = Orientation.XY;
        [SerializeField]
        private float m_AnimationFrameRate = 1f;

        private ITilemap View => _view ??= new ITilemap(this);

        private Dictionary<Vector3Int, Cell> Cells
        {
            get
            {
                if (_index == null)
                {
                    _index = new Dictionary<Vector3Int, Cell>();
                    foreach (Cell cell in m_Cells)
                    {
                        _index[cell.Position] = cell;
                    }
                }
                return _index;
            }
        }

        private void RemoveCell(Vector3Int position)
        {
            if (Cells.TryGetValue(position, out Cell cell))
            {
                _index.Remove(position);
                m_Cells.Remove(cell);
            }
        }

        public Grid layoutGrid => GetComponentInParent<Grid>();

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public float animationFrameRate
        {
            get => m_AnimationFrameRate;
            set => m_AnimationFrameRate = value;
        }

        public Vector3 tileAnchor
        {
            get => m_TileAnchor;
            set => m_TileAnchor = value;
        }

        /// <summary>
        /// Only stored. Nothing in this stub reads it, whereas Unity's Tilemap orients its tiles by
        /// this setting.
        /// </summary>
        public Orientation orientation
        {
            get => m_Orientation;
            set => m_Orientation = value;
        }

        public Vector3Int origin
        {
            get => m_Origin;
            set => m_Origin = value;
        }

        public Vector3Int size
        {
            get => m_Size;
            set => m_Size = value;
        }

        public BoundsInt cellBounds => new BoundsInt(m_Origin, m_Size);

        public Bounds localBounds
        {
            get
            {
                BoundsInt cells = cellBounds;
                Vector3 min = CellToLocal(cells.min);
                Vector3 max = CellToLocal(cells.max);
                var bounds = new Bounds();
                bounds.SetMinMax(Vector3.Min(min, max), Vector3.Max(min, max));
                return bounds;
            }
        }

        // ---- tiles ----

        public void SetTile(Vector3Int position, TileBase tile)
        {
            RemoveCell(position);
            if (tile == null)
            {
                return;
            }
            var cell = new Cell { Position = position, Tile = tile };
            Cells[position] = cell;
            m_Cells.Add(cell);
            Grow(position);
            // Placing reads this cell's tile data directly and does not call the tile's
            // RefreshTile, so a tile that refreshes its neighbours there does not reach them on
            // placement. StartUp is also not called and the tile's GameObject is never
            // instantiated, whereas Unity does both for a placed tile at runtime.
            ReadTileData(position, cell, true);
        }

        public void SetTiles(Vector3Int[] positionArray, TileBase[] tileArray)
        {
            for (int i = 0; i < positionArray.Length; i++)
            {
                SetTile(positionArray[i], i < tileArray.Length ? tileArray[i] : null);
            }
        }

        public void SetTilesBlock(BoundsInt position, TileBase[] tileArray)
        {
            int i = 0;
            foreach (Vector3Int cell in position.allPositionsWithin)
            {
                SetTile(cell, i < tileArray.Length ? tileArray[i] : null);
                i++;
            }
        }

        public TileBase[] GetTilesBlock(BoundsInt bounds)
        {
            var tiles = new List<TileBase>();
            foreach (Vector3Int cell in bounds.allPositionsWithin)
            {
                tiles.Add(GetTile(cell));
            }
            return tiles.ToArray();
        }

        public TileBase GetTile(Vector3Int position) => Cells.TryGetValue(position, out Cell cell) ? cell.Tile : null;

        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;

        public bool HasTile(Vector3Int position) => Cells.ContainsKey(position);

        public bool ContainsTile(TileBase tileAsset)
        {
            foreach (Cell cell in Cells.Values)
            {
                if (cell.Tile == tileAsset)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetUsedTilesCount()
        {
            var used = new HashSet<TileBase>();
            foreach (Cell cell in Cells.Values)
            {
                used.Add(cell.Tile);
            }
            return used.Count;
        }

        public void SwapTile(TileBase changeTile, TileBase newTile)
        {
            foreach (Vector3Int position in new List<Vector3Int>(Cells.Keys))
            {
                if (Cells[position].Tile == changeTile)
                {
                    SetTile(position, newTile);
                }
            }
        }

        public void ClearAllTiles()
        {
            m_Cells.Clear();
            _index = null;
            m_Origin = Vector3Int.zero;
            m_Size = Vector3Int.zero;
        }

        public Sprite GetSprite(Vector3Int position)
        {
            if (!Cells.TryGetValue(position, out Cell cell))
            {
                return null;
            }
            if (cell.AnimatedSprites != null && cell.AnimatedSprites.Length > 0)
            {
                return cell.AnimatedSprites[FrameOf(cell)];
            }
            return cell.Sprite;
        }

        public GameObject GetObjectToInstantiate(Vector3Int position) => Cells.TryGetValue(position, out Cell cell) ? cell.GameObject : null;

        public Tile.ColliderType GetColliderType(Vector3Int position) => Cells.TryGetValue(position, out Cell cell) ? cell.ColliderType : Tile.ColliderType.None;

        // ---- per-cell colour, transform and flags ----

        public Color GetColor(Vector3Int position) => Cells.TryGetValue(position, out Cell cell) ? cell.Color : Color.white;

        public void SetColor(Vector3Int position, Color color)
        {
            if (Cells.TryGetValue(position, out Cell cell) && (cell.Flags & TileFlags.LockColor) == 0)
            {
                cell.Color = color;
            }
        }

        public Matrix4x4 GetTransformMatrix(Vector3Int position) => Cells.TryGetValue(position, out Cell cell) ? cell.Transform : Matrix4x4.identity;

        public void SetTransformMatrix(Vector3Int position, Matrix4x4 transform)
        {
            if (Cells.TryGetValue(position, out Cell cell) && (cell.Flags & TileFlags.LockTransform) == 0)
            {
                cell.Transform = transform;
            }
        }

        public TileFlags GetTileFlags(Vector3Int position) => Cells.TryGetValue(position, out Cell cell) ? cell.Flags : TileFlags.None;

        public void SetTileFlags(Vector3Int position, TileFlags flags)
        {
            if (Cells.TryGetValue(position, out Cell cell))
            {
                cell.Flags = flags;
            }
        }

        public void AddTileFlags(Vector3Int position, TileFlags flags) => SetTileFlags(position, GetTileFlags(position) | flags);

        public void RemoveTileFlags(Vector3Int position, TileFlags flags) => SetTileFlags(position, GetTileFlags(position) & ~flags);

        // ---- animation ----

        public TileAnimationFlags GetTileAnimationFlags(Vector3Int position) => Cells.TryGetValue(position, out Cell cell) ? cell.AnimationFlags : TileAnimationFlags.None;

        public void SetTileAnimationFlags(Vector3Int position, TileAnimationFlags flags)
        {
            if (Cells.TryGetValue(position, out Cell cell))
            {
                cell.AnimationFlags = flags;
            }
        }

        public void AddTileAnimationFlags(Vector3Int position, TileAnimationFlags flags) => SetTileAnimationFlags(position, GetTileAnimationFlags(position) | flags);

        public void RemoveTileAnimationFlags(Vector3Int position, TileAnimationFlags flags) => SetTileAnimationFlags(position, GetTileAnimationFlags(position) & ~flags);

        public int GetAnimationFrameCount(Vector3Int position)
        {
            return Cells.TryGetValue(position, out Cell cell) && cell.AnimatedSprites != null ? cell.AnimatedSprites.Length : 0;
        }

        public int GetAnimationFrame(Vector3Int position) => Cells.TryGetValue(position, out Cell cell) ? FrameOf(cell) : 0;

        public void SetAnimationFrame(Vector3Int position, int frame)
        {
            if (Cells.TryGetValue(position, out Cell cell))
            {
                float rate = FrameRateOf(cell);
                cell.AnimationTime = rate > 0f ? frame / rate : 0f;
            }
        }

        public float GetAnimationTime(Vector3Int position) => Cells.TryGetValue(position, out Cell cell) ? cell.AnimationTime : 0f;

        public void SetAnimationTime(Vector3Int position, float time)
        {
            if (Cells.TryGetValue(position, out Cell cell))
            {
                cell.AnimationTime = time;
            }
        }

        private float FrameRateOf(Cell cell) => m_AnimationFrameRate * cell.AnimationSpeed;

        private int FrameOf(Cell cell)
        {
            int count = cell.AnimatedSprites?.Length ?? 0;
            if (count == 0)
            {
                return 0;
            }
            int frame = (int)Math.Floor(cell.AnimationTime * FrameRateOf(cell) + 0.0001f);
            if (frame < 0)
            {
                frame = 0;
            }
            if ((cell.AnimationFlags & TileAnimationFlags.LoopOnce) != 0)
            {
                return Math.Min(frame, count - 1);
            }
            return frame % count;
        }

        private void AdvanceAnimations(float deltaTime)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            foreach (Cell cell in Cells.Values)
            {
                if (cell.AnimatedSprites != null && cell.AnimatedSprites.Length > 0 && (cell.AnimationFlags & TileAnimationFlags.PauseAnimation) == 0)
                {
                    cell.AnimationTime += deltaTime;
                }
            }
        }

        // ---- refresh and bounds ----

        public void RefreshTile(Vector3Int position)
        {
            if (Cells.TryGetValue(position, out Cell cell))
            {
                cell.Tile.RefreshTile(position, View);
            }
        }

        public void RefreshAllTiles()
        {
            foreach (Vector3Int position in new List<Vector3Int>(Cells.Keys))
            {
                RefreshTile(position);
            }
        }

        // What ITilemap.RefreshTile does: read the tile's data again for that cell.
        internal void RefreshCell(Vector3Int position)
        {
            if (Cells.TryGetValue(position, out Cell cell))
            {
                ReadTileData(position, cell, false);
            }
        }

        // On placement everything comes from the tile; on refresh a colour or transform set on the cell stays unless locked.
        private void ReadTileData(Vector3Int position, Cell cell, bool placing)
        {
            var data = new TileData { color = Color.white, transform = Matrix4x4.identity };
            cell.Tile.GetTileData(position, View, ref data);
            cell.Sprite = data.sprite;
            cell.GameObject = data.gameObject;
            cell.ColliderType = data.colliderType;
            cell.Flags = placing ? data.flags : cell.Flags;
            if (placing || (cell.Flags & TileFlags.LockColor) != 0)
            {
                cell.Color = data.color;
            }
            if (placing || (cell.Flags & TileFlags.LockTransform) != 0)
            {
                cell.Transform = data.transform;
            }
            var animation = new TileAnimationData { animationSpeed = 1f };
            if (cell.Tile.GetTileAnimationData(position, View, ref animation) && animation.animatedSprites != null)
            {
                cell.AnimatedSprites = animation.animatedSprites;
                cell.AnimationSpeed = animation.animationSpeed;
                if (placing)
                {
                    cell.AnimationTime = animation.animationStartTime;
                    cell.AnimationFlags = animation.flags;
                }
            }
            else
            {
                cell.AnimatedSprites = null;
            }
        }

        private void Grow(Vector3Int position)
        {
            if (m_Size.x <= 0 || m_Size.y <= 0 || m_Size.z <= 0)
            {
                m_Origin = position;
                m_Size = Vector3Int.one;
                return;
            }
            Vector3Int min = Vector3Int.Min(m_Origin, position);
            Vector3Int max = Vector3Int.Max(m_Origin + m_Size, position + Vector3Int.one);
            m_Origin = min;
            m_Size = max - min;
        }

        // Shrinks the bounds to the cells that hold a tile.
        public void CompressBounds()
        {
            if (Cells.Count == 0)
            {
                m_Origin = Vector3Int.zero;
                m_Size = Vector3Int.zero;
                return;
            }
            bool first = true;
            Vector3Int min = Vector3Int.zero;
            Vector3Int max = Vector3Int.zero;
            foreach (Vector3Int position in Cells.Keys)
            {
                min = first ? position : Vector3Int.Min(min, position);
                max = first ? position : Vector3Int.Max(max, position);
                first = false;
            }
            m_Origin = min;
            m_Size = max + Vector3Int.one - min;
        }

        public void ResizeBounds()
        {
            BoundsInt bounds = cellBounds;
            foreach (Vector3Int position in new List<Vector3Int>(Cells.Keys))
            {
                if (!bounds.Contains(position))
                {
                    RemoveCell(position);
                }
            }
        }

        public Vector3 GetCellCenterLocal(Vector3Int position) => CellToLocalInterpolated(position + m_TileAnchor);

        public Vector3 GetCellCenterWorld(Vector3Int position) => LocalToWorld(GetCellCenterLocal(position));

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            StandIn.Host.AfterLateUpdate += () =>
            {
                float deltaTime = Time.deltaTime;
                foreach (Tilemap tilemap in FindObjectsOfType<Tilemap>())
                {
                    tilemap.AdvanceAnimations(deltaTime);
                }
            };
        }
    }
}
