/*
 * Moves a UI element every frame so it sits over a world point. That point is either a target
 * transform plus an offset, or a fixed position. The point is projected through the chosen camera
 * into viewport space, then into canvas units measured from the canvas centre, and written as the
 * anchored position. The result is centre-relative and scaled by the canvas's sizeDelta, so it
 * lines up with the world point only when the element's anchors sit at the centre of a
 * canvas-sized area.
 */
using Rentetor.Tools.References;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
    public class UIWorldPosition : UIBehaviour
    {
        [SerializeField]
        private bool _useCameraReference;
        
        [SerializeField]
        private Camera _camera;
        
        [SerializeField]
        private CameraReference _cameraReference;

        [SerializeField]
        private ETargetType _targetType;
        [SerializeField]
        private Transform _targetTransform;
        [SerializeField]
        private Vector3 _offset = Vector3.zero;
        [SerializeField]
        private Vector3 _targetPosition = Vector3.zero;

        public enum ETargetType
        {
            Transform,
            Position
        }

        public ETargetType TargetType
        {
            get => _targetType;
            set => _targetType = value;
        }

        public Transform TargetTransform
        {
            get => _targetTransform;
            set => _targetTransform = value;
        }

        public Vector3 Offset
        {
            get => _offset;
            set => _offset = value;
        }

        public Vector3 TargetPosition
        {
            get => _targetPosition;
            set => _targetPosition = value;
        }


        private RectTransform _rectTransform;
        private RectTransform _parentRectTransform;
        private Canvas _canvas;


        private RectTransform RectTransform => _rectTransform ??= transform as RectTransform;
        private RectTransform ParentRectTransform => _parentRectTransform ??= transform.parent as RectTransform;
        private Canvas Canvas => _canvas ??= GetComponentInParent<Canvas>();


        private void Update()
        {
            // The flag decides which source supplies the camera; the other source is ignored even
            // when it is set.
            Camera cam = _useCameraReference ? _cameraReference.Object: _camera;
            
            if (cam == null)
            {
                // This error is logged on every frame for as long as no camera is available.
                Debug.LogError("No camera found");

                return;
            }

            // Transform mode without a target skips the frame, leaving the element where it was.
            if (_targetType == ETargetType.Transform && _targetTransform == null)
            {
                return;
            }

            // The offset applies only in transform mode; position mode uses the stored position as
            // it is.
            Vector3 worldPosition = _targetType == ETargetType.Transform ? _targetTransform.position + _offset : _targetPosition;
            Vector3 canvasPosition = WorldToCanvasPosition(Canvas, worldPosition, cam);
            RectTransform.anchoredPosition = canvasPosition;
        }

        public void SetTarget(Transform targetTransform, Vector3 offset = default)
        {
            // Switching the mode also replaces the offset, which resets to zero when none is
            // given.
            _targetType      = ETargetType.Transform;
            _targetTransform = targetTransform;
            _offset          = offset;
        }

        public void SetTarget(Vector3 targetPosition)
        {
            _targetType     = ETargetType.Position;
            _targetPosition = targetPosition;
        }

        public Vector3 WorldToCanvasPosition(Canvas canvas, Vector3 worldPosition, Camera camera = null)
        {
            // Falls back to Camera.main when no camera is passed.
            if (camera == null)
            {
                camera = Camera.main;
            }

            Vector3 viewportPosition = camera.WorldToViewportPoint(worldPosition);

            return ViewportToCanvasPosition(canvas, viewportPosition);
        }

        public Vector3 ScreenToCanvasPosition(Canvas canvas, Vector3 screenPosition)
        {
            // Screen pixels are divided by the screen size, so (960, 540) on a 1920×1080 screen
            // becomes (0.5, 0.5). The z value is dropped.
            Vector3 viewportPosition = new Vector3(screenPosition.x / Screen.width,
                                                   screenPosition.y / Screen.height, 0);

            return ViewportToCanvasPosition(canvas, viewportPosition);
        }

        public Vector3 ViewportToCanvasPosition(Canvas canvas, Vector3 viewportPosition)
        {
            // The shift makes the viewport centre map to 0. For example, viewport (0.75, 0.5) on a
            // 1600×900 canvas gives (0.25, 0) × (1600, 900) = (400, 0).
            Vector3 centerBasedViewPortPosition = viewportPosition - new Vector3(0.5f, 0.5f, 0);

            // Converting this Vector2 to a Vector3 sets z to 0, so the returned z, including the
            // camera depth from WorldToViewportPoint, is always 0.
            Vector2 scale = (canvas.transform as RectTransform).sizeDelta;

            return Vector3.Scale(centerBasedViewPortPosition, scale);
        }
    }
}
