// Stand-in for UnityEngine.Sprite, SpriteMeshType, SpritePackingMode and SpritePackingRotation (Unity's
// core module): a rect of a texture with a pivot, pixels per unit and a 9-slice border.
namespace UnityEngine
{
    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }

    public enum SpritePackingMode
    {
        Tight = 0,
        Rectangle = 1
    }

    public enum SpritePackingRotation
    {
        None = 0,
        FlipHorizontal = 1,
        FlipVertical = 2,
        Rotate180 = 3,
        Any = 15
    }

    public sealed class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _pivot;
        private float _pixelsPerUnit;
        private Vector4 _border;
        private SpriteMeshType _meshType;

        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero, false);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero, false);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
            => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero, false);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
            => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero, false);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
            => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, border, false);

        // pivot is normalized to the rect (0.5, 0.5 = centre); the sprite keeps it in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border, bool generateFallbackPhysicsShape)
        {
            // extrude and generateFallbackPhysicsShape are ignored in this stub, and meshType only
            // feeds packingMode. Unity uses extrude to grow the generated mesh and the flag to
            // build a physics shape.
            if (texture == null)
            {
                throw new System.ArgumentNullException(nameof(texture), "Sprite.Create needs a texture.");
            }
            if (rect.x < 0f || rect.y < 0f || rect.width <= 0f || rect.height <= 0f
                || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                throw new System.ArgumentException("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height
                    + ") from a " + texture.width + "x" + texture.height + " texture.");
            }
            if (pixelsPerUnit <= 0f)
            {
                throw new System.ArgumentException("Sprite.Create needs pixelsPerUnit above zero.");
            }
            return new Sprite
            {
                _texture = texture,
                _rect = rect,
                _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _pixelsPerUnit = pixelsPerUnit,
                _border = border,
                _meshType = meshType
            };
        }

        public Texture2D texture => _texture;

        public Texture2D associatedAlphaSplitTexture => null;

        // The sprite's rect in the texture, in pixels.
        public Rect rect => _rect;

        // Where the sprite is in its (atlas) texture; a sprite made by Create is neither trimmed nor packed.
        public Rect textureRect => _rect;

        public Vector2 textureRectOffset => Vector2.zero;

        // In pixels, from the bottom-left of rect.
        public Vector2 pivot => _pivot;

        public float pixelsPerUnit => _pixelsPerUnit;

        public float spriteAtlasTextureScale => 1f;

        // Left, bottom, right, top, in pixels.
        public Vector4 border => _border;

        public bool packed => false;

        public SpritePackingMode packingMode => _meshType == SpriteMeshType.Tight ? SpritePackingMode.Tight : SpritePackingMode.Rectangle;

        public SpritePackingRotation packingRotation => SpritePackingRotation.None;

        // Local bounds in world units around the pivot.
        public Bounds bounds
        {
            get
            {
                // This always uses the full rect, even for Tight. Unity's bounds follow the
                // generated mesh, which trims transparent pixels. For example, a 200x100 rect at
                // 100 ppu with pivot (0.5, 0.5) has a pivot of (100, 50) px, a size of (2, 1) and
                // a center of (0, 0).
                Vector2 size = _rect.size / _pixelsPerUnit;
                Vector2 center = (_rect.size * 0.5f - _pivot) / _pixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
    }
}
