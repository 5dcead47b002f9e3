// Stand-in for UnityEngine.UI.Image (Unity's uGUI package): only the members the project calls. A
// sprite-showing Graphic that is also a layout element (its sprite's size) and a raycast filter (the
// sprite's alpha against alphaHitTestMinimumThreshold).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;
        [SerializeField] private bool m_UseSpriteMesh;
        [SerializeField] private float m_PixelsPerUnitMultiplier = 1f;

        private Sprite _overrideSprite;
        private float _alphaHitTestMinimumThreshold;

        protected Image()
        {
        }

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }

                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get => activeSprite;
            set
            {
                if (_overrideSprite == value)
                {
                    return;
                }

                _overrideSprite = value;
                SetAllDirty();
            }
        }

        private Sprite activeSprite => _overrideSprite != null ? _overrideSprite : m_Sprite;

        public Type type
        {
            get => m_Type;
            set => SetDirtyIfChanged(ref m_Type, value);
        }

        public bool preserveAspect
        {
            get => m_PreserveAspect;
            set => SetDirtyIfChanged(ref m_PreserveAspect, value);
        }

        public bool fillCenter
        {
            get => m_FillCenter;
            set => SetDirtyIfChanged(ref m_FillCenter, value);
        }

        public FillMethod fillMethod
        {
            get => m_FillMethod;
            set => SetDirtyIfChanged(ref m_FillMethod, value);
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_FillAmount == value)
                {
                    return;
                }

                m_FillAmount = value;
                SetVerticesDirty();
            }
        }

        public bool fillClockwise
        {
            get => m_FillClockwise;
            set => SetDirtyIfChanged(ref m_FillClockwise, value);
        }

        public int fillOrigin
        {
            get => m_FillOrigin;
            set => SetDirtyIfChanged(ref m_FillOrigin, value);
        }

        public bool useSpriteMesh
        {
            get => m_UseSpriteMesh;
            set => SetDirtyIfChanged(ref m_UseSpriteMesh, value);
        }

        public float alphaHitTestMinimumThreshold
        {
            get => _alphaHitTestMinimumThreshold;
            set => _alphaHitTestMinimumThreshold = value;
        }

        public float pixelsPerUnitMultiplier
        {
            get => m_PixelsPerUnitMultiplier;
            set => m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value);
        }

        // Sprite pixels per canvas unit: the sprite's pixelsPerUnit over the canvas's reference.
        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = activeSprite != null ? activeSprite.pixelsPerUnit : 100f;
                Canvas c = canvas;
                float reference = c != null ? c.referencePixelsPerUnit : 100f;
                return spritePixelsPerUnit / reference;
            }
        }

        protected float multipliedPixelsPerUnit => pixelsPerUnit * m_PixelsPerUnitMultiplier;

        public bool hasBorder => activeSprite != null && activeSprite.border.sqrMagnitude > 0f;

        public override Texture mainTexture => activeSprite != null ? activeSprite.texture : null;

        // Sizes the rect to the sprite's pixel size in canvas units, anchors collapsed.
        public override void SetNativeSize()
        {
            Sprite s = activeSprite;
            if (s == null)
            {
                return;
            }

            float ppu = pixelsPerUnit;
            Vector2 size = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = size;
            SetAllDirty();
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth => 0f;

        // Simple and filled images want the sprite's size; sliced and tiled ones its borders.
        public virtual float preferredWidth
        {
            get
            {
                Sprite s = activeSprite;
                if (s == null)
                {
                    return 0f;
                }

                if (m_Type == Type.Sliced || m_Type == Type.Tiled)
                {
                    return (s.border.x + s.border.z) / multipliedPixelsPerUnit;
                }

                return s.rect.size.x / pixelsPerUnit;
            }
        }

        public virtual float flexibleWidth => -1f;

        public virtual float minHeight => 0f;

        public virtual float preferredHeight
        {
            get
            {
                Sprite s = activeSprite;
                if (s == null)
                {
                    return 0f;
                }

                if (m_Type == Type.Sliced || m_Type == Type.Tiled)
                {
                    return (s.border.y + s.border.w) / multipliedPixelsPerUnit;
                }

                return s.rect.size.y / pixelsPerUnit;
            }
        }

        public virtual float flexibleHeight => -1f;

        public virtual int layoutPriority => 0;

        // With a threshold in (0, 1], the sprite's alpha under the point must reach it (a simple
        // image maps its rect onto the sprite's texture rect).
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (_alphaHitTestMinimumThreshold <= 0f)
            {
                return true;
            }

            if (_alphaHitTestMinimumThreshold > 1f)
            {
                return false;
            }

            Sprite s = activeSprite;
            if (s == null || !(s.texture is Texture2D texture))
            {
                return true;
            }

            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out Vector2 local))
            {
                return false;
            }

            // Every image type is mapped the way a simple image is. Unity maps sliced and tiled
            // images through the sprite's borders, so points near their borders or repeats can
            // sample other texels than in Unity.
            Rect r = rectTransform.rect;
            Vector2 normalized = new Vector2((local.x - r.x) / r.width, (local.y - r.y) / r.height);
            Rect texRect = s.textureRect;
            float u = (texRect.x + texRect.width * normalized.x) / texture.width;
            float v = (texRect.y + texRect.height * normalized.y) / texture.height;
            try
            {
                return texture.GetPixelBilinear(u, v).a >= _alphaHitTestMinimumThreshold;
            }
            catch (System.Exception e)
            {
                Debug.LogError("Using alphaHitTestMinimumThreshold greater than 0 on Image whose sprite texture cannot be read. " + e.Message, this);
                return true;
            }
        }

        private void SetDirtyIfChanged<T>(ref T field, T value)
        {
            if (field.Equals(value))
            {
                return;
            }

            field = value;
            SetVerticesDirty();
        }
    }
}
