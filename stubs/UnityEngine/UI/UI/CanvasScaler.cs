// Stand-in for UnityEngine.UI.CanvasScaler (Unity's uGUI package): sets its root canvas's scaleFactor
// and referencePixelsPerUnit each Update, from a constant factor or from the screen size against a
// reference resolution.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    [ExecuteAlways]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        public enum Unit
        {
            Centimeters,
            Millimeters,
            Inches,
            Points,
            Picas
        }

        [SerializeField] protected ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;
        [SerializeField] protected Unit m_PhysicalUnit = Unit.Points;
        [SerializeField] protected float m_FallbackScreenDPI = 96f;
        [SerializeField] protected float m_DefaultSpriteDPI = 96f;
        [SerializeField] protected float m_DynamicPixelsPerUnit = 1f;

        protected CanvasScaler()
        {
        }

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = Mathf.Max(0.01f, value); }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set => m_ScreenMatchMode = value; }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
        public Unit physicalUnit { get => m_PhysicalUnit; set => m_PhysicalUnit = value; }
        public float fallbackScreenDPI { get => m_FallbackScreenDPI; set => m_FallbackScreenDPI = value; }
        public float defaultSpriteDPI { get => m_DefaultSpriteDPI; set => m_DefaultSpriteDPI = Mathf.Max(1f, value); }
        public float dynamicPixelsPerUnit { get => m_DynamicPixelsPerUnit; set => m_DynamicPixelsPerUnit = value; }

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set
            {
                const float minimum = 0.00001f;
                m_ReferenceResolution = new Vector2(Mathf.Max(value.x, minimum), Mathf.Max(value.y, minimum));
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }

        protected override void OnDisable()
        {
            SetScaleFactor(1f);
            SetReferencePixelsPerUnit(100f);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            Handle();
        }

        protected virtual void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas)
            {
                return;
            }

            if (canvas.renderMode == RenderMode.WorldSpace)
            {
                SetScaleFactor(m_DynamicPixelsPerUnit);
                SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
                return;
            }

            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize:
                    SetScaleFactor(m_ScaleFactor);
                    SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
                    break;
                case ScaleMode.ScaleWithScreenSize:
                    HandleScaleWithScreenSize(canvas);
                    break;
                case ScaleMode.ConstantPhysicalSize:
                    HandleConstantPhysicalSize();
                    break;
            }
        }

        // MatchWidthOrHeight blends, in log space, the width and height ratios of the screen to the
        // reference resolution; Expand takes the smaller ratio, Shrink the larger.
        protected virtual void HandleScaleWithScreenSize(Canvas canvas)
        {
            Vector2 screenSize = canvas.pixelRect.size;
            float factor;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand:
                    factor = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
                case ScreenMatchMode.Shrink:
                    factor = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
                default:
                    float logWidth = Mathf.Log(screenSize.x / m_ReferenceResolution.x, 2f);
                    float logHeight = Mathf.Log(screenSize.y / m_ReferenceResolution.y, 2f);
                    factor = Mathf.Pow(2f, Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight));
                    break;
            }

            SetScaleFactor(factor);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        protected virtual void HandleConstantPhysicalSize()
        {
            float dpi = Screen.dpi > 0f ? Screen.dpi : m_FallbackScreenDPI;
            float unitsPerInch;
            switch (m_PhysicalUnit)
            {
                case Unit.Centimeters:
                    unitsPerInch = 2.54f;
                    break;
                case Unit.Millimeters:
                    unitsPerInch = 25.4f;
                    break;
                case Unit.Inches:
                    unitsPerInch = 1f;
                    break;
                case Unit.Picas:
                    unitsPerInch = 6f;
                    break;
                default:
                    unitsPerInch = 72f;
                    break;
            }

            SetScaleFactor(dpi / unitsPerInch);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit * unitsPerInch / m_DefaultSpriteDPI);
        }

        protected void SetScaleFactor(float factor)
        {
            Canvas canvas = GetComponent<Canvas>();
            // Unity's CanvasScaler writes the factor to the canvas only when it differs from the
            // last one it wrote, and it has no range check. This stub writes on every call but
            // skips zero, negative, NaN and infinite factors, so the canvas keeps its last scale
            // in those cases. For example, in Expand mode a zero-width pixelRect gives Min(0 /
            // 800, …) = 0, which is skipped.
            if (canvas != null && factor > 0f && !float.IsNaN(factor) && !float.IsInfinity(factor))
            {
                canvas.scaleFactor = factor;
            }
        }

        protected void SetReferencePixelsPerUnit(float pixelsPerUnit)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.referencePixelsPerUnit = pixelsPerUnit;
            }
        }
    }
}
