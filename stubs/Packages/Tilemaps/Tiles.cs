// Stand-in for UnityEngine.Tilemaps tile types (Unity's Tilemap module): TileBase, Tile, TileData,
// TileAnimationData, TileFlags, TileAnimationFlags and ITilemap (the view a tile gets of its tilemap).
using System;

namespace UnityEngine.Tilemaps
{
    [Flags]
    public enum TileFlags
    {
        None = 0,
        LockColor = 1,
        LockTransform = 2,
        /// <summary>
        /// Nothing in this stub reads InstantiateGameObjectRuntimeOnly, KeepGameObjectRuntimeOnly
        /// or UpdatePhysics, because it neither instantiates tile GameObjects nor keeps tile
        /// colliders. Unity uses these flags for both.
        /// </summary>
        InstantiateGameObjectRuntimeOnly = 4,
        KeepGameObjectRuntimeOnly = 8,
        LockAll = LockColor | LockTransform,
    }

    [Flags]
    public enum TileAnimationFlags
    {
        None = 0,
        LoopOnce = 1,
        PauseAnimation = 2,
        UpdatePhysics = 4,
    }

    public struct TileData
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
        public Matrix4x4 transform { get; set; }
        public GameObject gameObject { get; set; }
        public TileFlags flags { get; set; }
        public Tile.ColliderType colliderType { get; set; }
    }

    public struct TileAnimationData
    {
        public Sprite[] animatedSprites { get; set; }
        public float animationSpeed { get; set; }
        public float animationStartTime { get; set; }
        public TileAnimationFlags flags { get; set; }
    }

    public abstract class TileBase : ScriptableObject
    {
        public virtual void RefreshTile(Vector3Int position, ITilemap tilemap)
        {
            tilemap.RefreshTile(position);
        }

        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
        }

        public virtual bool GetTileAnimationData(Vector3Int position, ITilemap tilemap, ref TileAnimationData tileAnimationData)
        {
            return false;
        }

        public virtual bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go)
        {
            return true;
        }
    }

    public class Tile : TileBase
    {
        public enum ColliderType
        {
            None = 0,
            Sprite = 1,
            Grid = 2,
        }

        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private Matrix4x4 m_Transform = Matrix4x4.identity;
        [SerializeField]
        private GameObject m_InstancedGameObject;
        [SerializeField]
        private TileFlags m_Flags = TileFlags.LockColor;
        [SerializeField]
        private ColliderType m_ColliderType = ColliderType.Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public Matrix4x4 transform
        {
            get => m_Transform;
            set => m_Transform = value;
        }

        public GameObject gameObject
        {
            get => m_InstancedGameObject;
            set => m_InstancedGameObject = value;
        }

        public TileFlags flags
        {
            get => m_Flags;
            set => m_Flags = value;
        }

        public ColliderType colliderType
        {
            get => m_ColliderType;
            set => m_ColliderType = value;
        }

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = m_Sprite;
            tileData.color = m_Color;
            tileData.transform = m_Transform;
            tileData.gameObject = m_InstancedGameObject;
            tileData.flags = m_Flags;
            tileData.colliderType = m_ColliderType;
        }
    }

    // What a tile sees of the tilemap it is placed on.
    public class ITilemap
    {
        private readonly Tilemap _tilemap;

        internal ITilemap(Tilemap tilemap)
        {
            _tilemap = tilemap;
        }

        public Vector3Int origin => _tilemap.origin;
        public Vector3Int size => _tilemap.size;
        public Bounds localBounds => _tilemap.localBounds;
        public BoundsInt cellBounds => _tilemap.cellBounds;

        public Sprite GetSprite(Vector3Int position) => _tilemap.GetSprite(position);
        public Color GetColor(Vector3Int position) => _tilemap.GetColor(position);
        public Matrix4x4 GetTransformMatrix(Vector3Int position) => _tilemap.GetTransformMatrix(position);
        public TileFlags GetTileFlags(Vector3Int position) => _tilemap.GetTileFlags(position);
        public TileBase GetTile(Vector3Int position) => _tilemap.GetTile(position);
        public T GetTile<T>(Vector3Int position) where T : TileBase => _tilemap.GetTile<T>(position);
        public void RefreshTile(Vector3Int position) => _tilemap.RefreshCell(position);
        public T GetComponent<T>() => _tilemap.GetComponent<T>();
    }
}
