// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic and IMaterialModifier (Unity's uGUI package):
// colour, material, raycast target and the dirty flags that queue a rebuild. No mesh is generated; a
// rebuild hands the material and texture to the CanvasRenderer.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    [ExecuteAlways]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        private static Material s_defaultUI;

        // The enabled graphics, for the raycasters.
        private static readonly List<Graphic> s_active = new List<Graphic>();

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Vector4 m_RaycastPadding;

        private bool _verticesDirty;
        private bool _materialDirty;
        private Coroutine _tween;
        private UnityAction _onDirtyLayout;
        private UnityAction _onDirtyVertices;
        private UnityAction _onDirtyMaterial;

        /// <summary>
        /// Unity's Graphic returns Canvas.GetDefaultCanvasMaterial(). This stub instead builds one
        /// material from the UI/Default shader; if that shader is not found, the getter returns
        /// null and tries again on the next read.
        /// </summary>
        public static Material defaultGraphicMaterial => s_defaultUI ??= CreateDefaultMaterial();

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color == value)
                {
                    return;
                }

                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public Vector4 raycastPadding
        {
            get => m_RaycastPadding;
            set => m_RaycastPadding = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        // The nearest enabled Canvas on this object or above.
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var found = t.GetComponent<Canvas>();
                    if (found != null && found.isActiveAndEnabled)
                    {
                        return found;
                    }
                }

                return null;
            }
        }

        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        // Draw order within the canvas: the index in a depth-first walk from the canvas, -1 off canvas.
        public int depth
        {
            get
            {
                Canvas c = canvas;
                if (c == null)
                {
                    return -1;
                }

                int index = 0;
                return FindDepth(c.transform, transform, ref index) ? index : -1;
            }
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set
            {
                if (m_Material == value)
                {
                    return;
                }

                m_Material = value;
                SetMaterialDirty();
            }
        }

        // The material after the IMaterialModifier components of this object changed it.
        public virtual Material materialForRendering
        {
            get
            {
                Material current = material;
                var modifiers = new List<IMaterialModifier>();
                GetComponents(modifiers);
                foreach (var modifier in modifiers)
                {
                    // Inactive modifiers are skipped here, whereas Unity's Graphic passes the
                    // material through every IMaterialModifier on the object and leaves it to each
                    // modifier to ignore itself when disabled.
                    if (modifier is Behaviour behaviour && !behaviour.isActiveAndEnabled)
                    {
                        continue;
                    }

                    current = modifier.GetModifiedMaterial(current);
                }

                return current;
            }
        }

        /// <summary>
        /// Unity's Graphic returns the white texture here; this stub returns null, so
        /// UpdateMaterial gives the CanvasRenderer no texture.
        /// </summary>
        public virtual Texture mainTexture => null;

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive())
            {
                return;
            }

            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            _onDirtyLayout?.Invoke();
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive())
            {
                return;
            }

            _verticesDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
            _onDirtyVertices?.Invoke();
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive())
            {
                return;
            }

            _materialDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
            _onDirtyMaterial?.Invoke();
        }

        public void RegisterDirtyLayoutCallback(UnityAction action) => _onDirtyLayout += action;
        public void UnregisterDirtyLayoutCallback(UnityAction action) => _onDirtyLayout -= action;
        public void RegisterDirtyVerticesCallback(UnityAction action) => _onDirtyVertices += action;
        public void UnregisterDirtyVerticesCallback(UnityAction action) => _onDirtyVertices -= action;
        public void RegisterDirtyMaterialCallback(UnityAction action) => _onDirtyMaterial += action;
        public void UnregisterDirtyMaterialCallback(UnityAction action) => _onDirtyMaterial -= action;

        public virtual void Rebuild(CanvasUpdate update)
        {
            // Unity's Graphic also skips the rebuild while its CanvasRenderer is culled; this stub
            // ignores cull.
            if (update != CanvasUpdate.PreRender || canvasRenderer == null)
            {
                return;
            }

            if (_verticesDirty)
            {
                UpdateGeometry();
                _verticesDirty = false;
            }

            if (_materialDirty)
            {
                UpdateMaterial();
                _materialDirty = false;
            }
        }

        public virtual void LayoutComplete()
        {
        }

        public virtual void GraphicUpdateComplete()
        {
        }

        /// <summary>
        /// Empty in this stub. Unity's Graphic fills a mesh through OnPopulateMesh here, with color
        /// written into the vertex colours, and hands it to the CanvasRenderer. Here a color change
        /// only sets and clears the vertices flag and never reaches a renderer.
        /// </summary>
        protected virtual void UpdateGeometry()
        {
        }

        protected virtual void UpdateMaterial()
        {
            if (!IsActive())
            {
                return;
            }

            CanvasRenderer renderer = canvasRenderer;
            if (renderer == null)
            {
                return;
            }

            renderer.materialCount = 1;
            renderer.SetMaterial(materialForRendering, 0);
            renderer.SetTexture(mainTexture);
        }

        public virtual void SetNativeSize()
        {
        }

        // Whether a raycast at sp hits this graphic once its rect contains the point: every active
        // ICanvasRaycastFilter on this object and above must accept it. A CanvasGroup that ignores its
        // parents ends the CanvasGroup checks; a canvas that overrides sorting ends the walk.
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled)
            {
                return false;
            }

            bool skipGroups = false;
            var components = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
            {
                t.GetComponents(components);
                bool stop = false;
                foreach (var component in components)
                {
                    if (component is Canvas c && c.overrideSorting)
                    {
                        stop = true;
                    }

                    if (!(component is ICanvasRaycastFilter filter))
                    {
                        continue;
                    }

                    if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled)
                    {
                        continue;
                    }

                    if (component is CanvasGroup group)
                    {
                        if (skipGroups)
                        {
                            continue;
                        }

                        if (group.ignoreParentGroups)
                        {
                            skipGroups = true;
                        }
                    }

                    if (!filter.IsRaycastLocationValid(sp, eventCamera))
                    {
                        return false;
                    }
                }

                if (stop)
                {
                    break;
                }
            }

            return true;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        // Fades the CanvasRenderer colour (not color) to targetColor; the RGB or alpha part only
        // when the other is not used.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer renderer = canvasRenderer;
            if (renderer == null || (!useRGB && !useAlpha))
            {
                return;
            }

            Color start = renderer.GetColor();
            Color end = targetColor;
            if (!useRGB)
            {
                end = new Color(start.r, start.g, start.b, targetColor.a);
            }
            else if (!useAlpha)
            {
                end = new Color(targetColor.r, targetColor.g, targetColor.b, start.a);
            }

            if (_tween != null)
            {
                StopCoroutine(_tween);
                _tween = null;
            }

            if (start == end)
            {
                return;
            }

            if (duration <= 0f || !isActiveAndEnabled)
            {
                renderer.SetColor(end);
                return;
            }

            _tween = StartCoroutine(Fade(renderer, start, end, duration, ignoreTimeScale));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        private IEnumerator Fade(CanvasRenderer renderer, Color start, Color end, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                renderer.SetColor(Color.Lerp(start, end, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }

            renderer.SetColor(end);
            _tween = null;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Unity's Graphic registers with GraphicRegistry under its own canvas, whereas this
            // stub keeps one list of every enabled graphic across all canvases.
            if (!s_active.Contains(this))
            {
                s_active.Add(this);
            }

            SetAllDirty();
        }

        protected override void OnDisable()
        {
            s_active.Remove(this);
            CanvasUpdateRegistry.DisableCanvasElementForRebuild(this);
            var renderer = GetComponent<CanvasRenderer>();
            if (renderer != null)
            {
                renderer.Clear();
            }

            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            s_active.Remove(this);
            base.OnDestroy();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            SetVerticesDirty();
            if (!CanvasUpdateRegistry.IsRebuildingLayout())
            {
                SetLayoutDirty();
            }
        }

        protected override void OnBeforeTransformParentChanged()
        {
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            if (IsActive())
            {
                SetAllDirty();
            }
        }

        protected override void OnCanvasHierarchyChanged()
        {
            base.OnCanvasHierarchyChanged();
            if (IsActive())
            {
                SetAllDirty();
            }
        }

        protected override void OnDidApplyAnimationProperties()
        {
            SetAllDirty();
        }

        internal static IReadOnlyList<Graphic> ActiveGraphics => s_active;

        internal static void ResetAll()
        {
            s_active.Clear();
            s_defaultUI = null;
        }

        private static bool FindDepth(Transform current, Transform target, ref int index)
        {
            if (current == target)
            {
                return true;
            }

            if (current.GetComponent<Graphic>() != null)
            {
                index++;
            }

            for (int i = 0; i < current.childCount; i++)
            {
                if (FindDepth(current.GetChild(i), target, ref index))
                {
                    return true;
                }
            }

            return false;
        }

        private static Material CreateDefaultMaterial()
        {
            var shader = Shader.Find("UI/Default");
            return shader != null ? new Material(shader) { name = "Default UI Material" } : null;
        }
    }

    /// <summary>
    /// Unlike Unity's MaskableGraphic, this stub implements no IClippable, so no RectMask2D clips
    /// or culls it.
    /// </summary>
    public abstract class MaskableGraphic : Graphic, IMaterialModifier
    {
        [SerializeField] private bool m_Maskable = true;

        public class CullStateChangedEvent : UnityEvent<bool>
        {
        }

        /// <summary>
        /// Never invoked in this stub, whereas Unity's MaskableGraphic invokes it when a RectMask2D
        /// culls or unculls the graphic.
        /// </summary>
        public CullStateChangedEvent onCullStateChanged { get; set; } = new CullStateChangedEvent();

        public bool maskable
        {
            get => m_Maskable;
            set
            {
                if (m_Maskable == value)
                {
                    return;
                }

                m_Maskable = value;
                SetMaterialDirty();
            }
        }

        public bool isMaskingGraphic { get; set; }

        // No stencil masking in the stand-in: the material is used as it is.
        public virtual Material GetModifiedMaterial(Material baseMaterial)
        {
            return baseMaterial;
        }
    }
}
