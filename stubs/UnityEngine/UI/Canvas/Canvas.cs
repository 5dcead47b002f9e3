// Stand-in for UnityEngine.Canvas, RenderMode and AdditionalCanvasShaderChannels (Unity's UI module):
// only the members the project calls. A root screen-space canvas drives its RectTransform to cover the
// screen (overlay) or the camera's view at planeDistance (camera mode).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4,
        Normal = 8,
        Tangent = 16
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();

        public static event WillRenderCanvases preWillRenderCanvases;
        public static event WillRenderCanvases willRenderCanvases;

        private static readonly List<Canvas> s_all = new List<Canvas>();

        private RenderMode _renderMode = RenderMode.ScreenSpaceOverlay;
        private Camera _worldCamera;
        private float _scaleFactor = 1f;
        private float _referencePixelsPerUnit = 100f;
        private int _sortingOrder;
        private int _sortingLayerID;
        private bool _overrideSorting;
        private Canvas _lastParentCanvas;
        private bool _lastActive;

        public Canvas()
        {
            s_all.Add(this);
        }

        public RenderMode renderMode
        {
            get => _renderMode;
            set
            {
                _renderMode = value;
                DriveRootRect();
            }
        }

        public Camera worldCamera
        {
            get => _worldCamera;
            set
            {
                _worldCamera = value;
                DriveRootRect();
            }
        }

        public float planeDistance { get; set; } = 100f;

        public bool pixelPerfect { get; set; }

        public int targetDisplay { get; set; }

        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }

        // The nearest enabled Canvas above this one, or null for a root canvas.
        private Canvas ParentCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var canvas = t.GetComponent<Canvas>();
                    if (canvas != null && canvas.isActiveAndEnabled)
                    {
                        return canvas;
                    }
                }

                return null;
            }
        }

        public bool isRootCanvas => ParentCanvas == null;

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var parent = ParentCanvas; parent != null; parent = parent.ParentCanvas)
                {
                    root = parent;
                }

                return root;
            }
        }

        // Set on a root canvas (by a CanvasScaler); a nested canvas reads its root's.
        public float scaleFactor
        {
            get => isRootCanvas ? _scaleFactor : rootCanvas.scaleFactor;
            set
            {
                if (!isRootCanvas || value <= 0f || value == _scaleFactor)
                {
                    return;
                }

                _scaleFactor = value;
                DriveRootRect();
            }
        }

        public float referencePixelsPerUnit
        {
            get => _referencePixelsPerUnit;
            set => _referencePixelsPerUnit = value;
        }

        public bool overrideSorting
        {
            get => _overrideSorting;
            set => _overrideSorting = value;
        }

        public int sortingOrder
        {
            get => _sortingOrder;
            set => _sortingOrder = value;
        }

        public int sortingLayerID
        {
            get => _sortingLayerID;
            set => _sortingLayerID = value;
        }

        public string sortingLayerName
        {
            get => SortingLayer.IDToName(_sortingLayerID);
            set => _sortingLayerID = SortingLayer.NameToID(value);
        }

        // The screen area the canvas renders to, in pixels.
        public Rect pixelRect
        {
            get
            {
                Canvas root = rootCanvas;
                if (root._renderMode != RenderMode.ScreenSpaceOverlay && root._worldCamera != null)
                {
                    return root._worldCamera.pixelRect;
                }

                return new Rect(0f, 0f, Screen.width, Screen.height);
            }
        }

        public Vector2 renderingDisplaySize => pixelRect.size;

        // Runs the layout and graphic rebuilds now, as Unity does before rendering.
        public static void ForceUpdateCanvases()
        {
            RaisePreWillRender();
            UnityEngine.UI.CanvasUpdateRegistry.PerformUpdate();
            RaiseWillRender();
        }

        private void OnEnable()
        {
            DriveRootRect();
            CheckHierarchy();
        }

        private void OnDisable()
        {
            CheckHierarchy();
        }

        private void OnTransformParentChanged()
        {
            DriveRootRect();
            CheckHierarchy();
        }

        // Sends OnCanvasHierarchyChanged below this canvas when it was switched on or off or moved
        // under another canvas.
        private void CheckHierarchy()
        {
            bool active = isActiveAndEnabled;
            Canvas parentCanvas = active ? ParentCanvas : null;
            if (active == _lastActive && parentCanvas == _lastParentCanvas)
            {
                return;
            }

            _lastActive = active;
            _lastParentCanvas = parentCanvas;
            if (gameObject == null)
            {
                return;
            }

            foreach (var component in gameObject.GetComponentsInChildren<Component>())
            {
                if (component != null && component != this)
                {
                    StandIn.Host.Send(component, "OnCanvasHierarchyChanged");
                }
            }
        }

        // A root screen-space canvas covers the screen: its size is the pixel rect divided by the
        // scale factor, and its scale is the scale factor.
        private void DriveRootRect()
        {
            if (!IsAliveCanvas() || !(transform is RectTransform rect) || _renderMode == RenderMode.WorldSpace || !isRootCanvas)
            {
                return;
            }

            Rect pixels = pixelRect;
            float scale = _scaleFactor;
            Vector2 size = new Vector2(pixels.width / scale, pixels.height / scale);
            if (rect.anchorMin != Vector2.zero)
            {
                rect.anchorMin = Vector2.zero;
            }

            if (rect.anchorMax != Vector2.zero)
            {
                rect.anchorMax = Vector2.zero;
            }

            if (rect.pivot != new Vector2(0.5f, 0.5f))
            {
                rect.pivot = new Vector2(0.5f, 0.5f);
            }

            if (rect.sizeDelta != size)
            {
                rect.sizeDelta = size;
            }

            if (_renderMode == RenderMode.ScreenSpaceCamera && _worldCamera != null)
            {
                Transform cameraTransform = _worldCamera.transform;
                float worldHeight = _worldCamera.orthographic
                    ? 2f * _worldCamera.orthographicSize
                    : 2f * planeDistance * Mathf.Tan(0.5f * _worldCamera.fieldOfView * Mathf.Deg2Rad);
                float unitsPerPixel = pixels.height > 0f ? worldHeight / pixels.height : 1f;
                Place(rect, cameraTransform.position + cameraTransform.forward * planeDistance, cameraTransform.rotation);
                SetLossyScale(rect, unitsPerPixel * scale);
                return;
            }

            Place(rect, new Vector3(pixels.x + pixels.width * 0.5f, pixels.y + pixels.height * 0.5f, 0f), Quaternion.identity);
            SetLossyScale(rect, scale);
        }

        // Writes only what differs, so an unmoved canvas keeps hasChanged as it was.
        private static void Place(RectTransform rect, Vector3 position, Quaternion rotation)
        {
            if (rect.rotation != rotation)
            {
                rect.rotation = rotation;
            }

            if ((rect.position - position).sqrMagnitude > 1e-8f)
            {
                rect.position = position;
            }
        }

        private static void SetLossyScale(RectTransform rect, float scale)
        {
            Vector3 parentScale = rect.parent != null ? rect.parent.lossyScale : Vector3.one;
            var local = new Vector3(
                parentScale.x != 0f ? scale / parentScale.x : scale,
                parentScale.y != 0f ? scale / parentScale.y : scale,
                parentScale.z != 0f ? scale / parentScale.z : scale);
            if ((rect.localScale - local).sqrMagnitude > 1e-10f)
            {
                rect.localScale = local;
            }
        }

        private bool IsAliveCanvas()
        {
            return this != null && gameObject != null;
        }

        // The frame pass: keeps root canvases on the screen and catches hierarchy changes.
        internal static void UpdateAll()
        {
            s_all.RemoveAll(c => c == null);
            foreach (var canvas in s_all.ToArray())
            {
                if (canvas == null)
                {
                    continue;
                }

                if (canvas.isActiveAndEnabled)
                {
                    canvas.DriveRootRect();
                }

                canvas.CheckHierarchy();
            }
        }

        internal static void RaisePreWillRender()
        {
            preWillRenderCanvases?.Invoke();
        }

        internal static void RaiseWillRender()
        {
            willRenderCanvases?.Invoke();
        }

        internal static IEnumerable<Canvas> All => s_all;

        internal static void ResetAll()
        {
            s_all.Clear();
            preWillRenderCanvases = null;
            willRenderCanvases = null;
        }
    }
}
