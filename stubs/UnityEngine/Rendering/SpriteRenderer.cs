// Stand-in for UnityEngine.SpriteRenderer, SpriteDrawMode and SpriteTileMode (Unity's core module): the
// sprite, tint and flips, and the draw size of sliced or tiled sprites, which give the renderer's bounds.
namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public enum SpriteTileMode
    {
        Continuous = 0,
        Adaptive = 1
    }

    public sealed class SpriteRenderer : Renderer
    {
        private static Material s_defaultMaterial;

        private Sprite _sprite;
        private Vector2 _size;

        public SpriteRenderer()
        {
            sharedMaterial = DefaultMaterial();
        }

        // The "Sprites-Default" material new sprite renderers share.
        private static Material DefaultMaterial()
        {
            if (!s_defaultMaterial)
            {
                s_defaultMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
            }
            return s_defaultMaterial;
        }

        // In Simple mode the draw size follows the sprite.
        public Sprite sprite
        {
            get => _sprite;
            set
            {
                _sprite = value;
                if (drawMode == SpriteDrawMode.Simple && _sprite != null)
                {
                    Vector3 spriteSize = _sprite.bounds.size;
                    _size = new Vector2(spriteSize.x, spriteSize.y);
                }
            }
        }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }

        public SpriteDrawMode drawMode { get; set; }

        public SpriteTileMode tileMode { get; set; }

        public float adaptiveModeThreshold { get; set; } = 0.5f;

        // The size drawn in Sliced and Tiled modes, in local units.
        public Vector2 size
        {
            get => _size;
            set => _size = value;
        }

        public override Bounds localBounds
        {
            get
            {
                if (_sprite == null)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Vector3 center;
                Vector3 boundsSize;
                if (drawMode == SpriteDrawMode.Simple)
                {
                    Bounds spriteBounds = _sprite.bounds;
                    center = spriteBounds.center;
                    boundsSize = spriteBounds.size;
                }
                else
                {
                    Rect rect = _sprite.rect;
                    Vector2 pivot = _sprite.pivot;
                    center = new Vector3((0.5f - pivot.x / rect.width) * _size.x, (0.5f - pivot.y / rect.height) * _size.y, 0f);
                    boundsSize = new Vector3(Mathf.Abs(_size.x), Mathf.Abs(_size.y), 0f);
                }
                if (flipX)
                {
                    center.x = -center.x;
                }
                if (flipY)
                {
                    center.y = -center.y;
                }
                return new Bounds(center, boundsSize);
            }
        }
    }
}
