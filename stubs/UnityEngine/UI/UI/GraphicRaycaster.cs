// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity's uGUI package): hits the raycast-target Graphics
// of its Canvas whose rect contains the pointer and whose raycast filters accept it, topmost first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects
        {
            None = 0,
            TwoD = 1,
            ThreeD = 2,
            All = 3
        }

        [SerializeField] private bool m_IgnoreReversedGraphics = true;
        /// <summary>
        /// blockingObjects and m_BlockingMask are stored, but Raycast never casts against
        /// colliders. In Unity, 2D or 3D physics objects selected by these settings can block the
        /// graphics behind them.
        /// </summary>
        [SerializeField] private BlockingObjects m_BlockingObjects = BlockingObjects.None;
        [SerializeField] protected LayerMask m_BlockingMask = -1;

        protected GraphicRaycaster()
        {
        }

        public bool ignoreReversedGraphics
        {
            get => m_IgnoreReversedGraphics;
            set => m_IgnoreReversedGraphics = value;
        }

        public BlockingObjects blockingObjects
        {
            get => m_BlockingObjects;
            set => m_BlockingObjects = value;
        }

        private Canvas canvas => GetComponent<Canvas>();

        public override int sortOrderPriority
        {
            get
            {
                Canvas c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
            }
        }

        public override int renderOrderPriority
        {
            get
            {
                Canvas c = canvas;
                // Unity returns the root canvas's renderOrder here. This stub returns its
                // sortingOrder instead.
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.rootCanvas.sortingOrder : base.renderOrderPriority;
            }
        }

        // None for an overlay canvas (or a camera canvas without a camera); else the canvas's camera.
        public override Camera eventCamera
        {
            get
            {
                Canvas c = canvas;
                if (c == null)
                {
                    return null;
                }

                RenderMode mode = c.renderMode;
                if (mode == RenderMode.ScreenSpaceOverlay || (mode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
                {
                    return null;
                }

                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null || !c.isActiveAndEnabled)
            {
                return;
            }

            Camera cam = eventCamera;
            Vector2 position = eventData.position;
            var hits = new List<(Graphic graphic, int depth)>();
            foreach (var graphic in Graphic.ActiveGraphics)
            {
                if (graphic == null || !graphic.raycastTarget || graphic.canvas != c)
                {
                    continue;
                }

                CanvasRenderer renderer = graphic.canvasRenderer;
                if (renderer != null && renderer.cull)
                {
                    continue;
                }

                int depth = graphic.depth;
                if (depth < 0 || !RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, position, cam))
                {
                    continue;
                }

                if (graphic.Raycast(position, cam))
                {
                    hits.Add((graphic, depth));
                }
            }

            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var (graphic, depth) in hits)
            {
                Transform t = graphic.transform;
                Vector3 forward = t.rotation * Vector3.forward;
                Vector3 viewForward = cam != null ? cam.transform.rotation * Vector3.forward : Vector3.forward;
                if (m_IgnoreReversedGraphics && Vector3.Dot(viewForward, forward) <= 0f)
                {
                    continue;
                }

                float distance = 0f;
                if (cam != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    distance = Vector3.Dot(forward, t.position - cam.transform.position) / Vector3.Dot(forward, viewForward);
                    if (distance < 0f)
                    {
                        continue;
                    }
                }

                RectTransformUtility.ScreenPointToWorldPointInRectangle(graphic.rectTransform, position, cam, out Vector3 worldPosition);
                // Each hit gets displayIndex 0 here. Unity fills in the display that the pointer
                // event belongs to and skips points that fall outside the camera's viewport.
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    module = this,
                    distance = distance,
                    screenPosition = position,
                    displayIndex = 0,
                    index = resultAppendList.Count,
                    depth = depth,
                    sortingLayer = c.sortingLayerID,
                    sortingOrder = c.sortingOrder,
                    worldPosition = worldPosition,
                    worldNormal = -forward
                });
            }
        }
    }
}
