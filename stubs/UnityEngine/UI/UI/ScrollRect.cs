// Stand-in for UnityEngine.UI.ScrollRect (Unity's uGUI package): moves its content inside its viewport
// by dragging and scrolling, keeps it inside (Clamped), springs it back (Elastic) or lets it go
// (Unrestricted), with inertia and onValueChanged carrying the normalized position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private struct Extent
        {
            public Vector2 min;
            public Vector2 max;
            public Vector2 size => max - min;
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 _velocity;
        private bool _dragging;
        private Vector2 _pointerStartLocal;
        private Vector2 _contentStartPosition;
        private Vector2 _prevPosition;
        private Extent _prevContent;
        private Extent _prevView;
        private bool _hasPrevious;

        protected ScrollRect()
        {
        }

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get => _velocity; set => _velocity = value; }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        public virtual void StopMovement()
        {
            _velocity = Vector2.zero;
        }

        // 0 when the content's start edge is at the view's, 1 when its end edge is.
        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }

            // Extents are read from the rects as they stand. Unity first forces a canvas update
            // when layout has not yet been rebuilt, so while a layout rebuild is pending this can
            // see other sizes than Unity would.
            Extent contentExtent = ContentExtent();
            Extent view = ViewExtent();
            float hidden = contentExtent.size[axis] - view.size[axis];
            if (hidden <= 0f)
            {
                return view.min[axis] > contentExtent.min[axis] ? 1f : 0f;
            }

            return (view.min[axis] - contentExtent.min[axis]) / hidden;
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }

            Extent contentExtent = ContentExtent();
            Extent view = ViewExtent();
            float hidden = contentExtent.size[axis] - view.size[axis];
            float wantedMin = view.min[axis] - value * hidden;
            Vector2 position = m_Content.anchoredPosition;
            float newPosition = position[axis] + wantedMin - contentExtent.min[axis];
            if (Mathf.Abs(position[axis] - newPosition) > 0.01f)
            {
                position[axis] = newPosition;
                m_Content.anchoredPosition = position;
                _velocity[axis] = 0f;
            }
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
            {
                position.x = m_Content.anchoredPosition.x;
            }

            if (!m_Vertical)
            {
                position.y = m_Content.anchoredPosition.y;
            }

            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
            }
        }

        private Extent ViewExtent()
        {
            Rect r = viewRect.rect;
            return new Extent { min = r.min, max = r.max };
        }

        // The content's corners in the view's space; a content smaller than the view is padded to
        // the view's size around its pivot.
        private Extent ContentExtent()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            RectTransform view = viewRect;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            foreach (var corner in corners)
            {
                Vector3 local = view.InverseTransformPoint(corner);
                min = Vector2.Min(min, local);
                max = Vector2.Max(max, local);
            }

            Vector2 viewSize = view.rect.size;
            Vector2 pivot = m_Content.pivot;
            for (int axis = 0; axis < 2; axis++)
            {
                float missing = viewSize[axis] - (max[axis] - min[axis]);
                if (missing > 0f)
                {
                    min[axis] -= missing * pivot[axis];
                    max[axis] += missing * (1f - pivot[axis]);
                }
            }

            return new Extent { min = min, max = max };
        }

        // How far the content must move (after moving it by delta) to be back inside the view.
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
            {
                return offset;
            }

            Extent contentExtent = ContentExtent();
            Extent view = ViewExtent();
            for (int axis = 0; axis < 2; axis++)
            {
                if ((axis == 0 && !m_Horizontal) || (axis == 1 && !m_Vertical))
                {
                    continue;
                }

                float min = contentExtent.min[axis] + delta[axis];
                float max = contentExtent.max[axis] + delta[axis];
                if (min > view.min[axis] + 0.001f)
                {
                    offset[axis] = view.min[axis] - min;
                }
                else if (max < view.max[axis] - 0.001f)
                {
                    offset[axis] = view.max[axis] - max;
                }
            }

            return offset;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null)
            {
                return;
            }

            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (m_Vertical && !m_Horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                delta.y = delta.x;
            }

            if (m_Horizontal && !m_Vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
            {
                delta.x = delta.y;
            }

            if (data.IsScrolling())
            {
                _velocity = Vector2.zero;
            }

            Vector2 position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            if (m_MovementType == MovementType.Clamped)
            {
                position += CalculateOffset(position - m_Content.anchoredPosition);
            }

            SetContentAnchoredPosition(position);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                _velocity = Vector2.zero;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }

            _pointerStartLocal = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out _pointerStartLocal);
            _contentStartPosition = m_Content.anchoredPosition;
            _dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                _dragging = false;
            }
        }

        // The content follows the pointer; past the view's edge it follows less (Elastic) or not at
        // all (Clamped).
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }

            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out Vector2 local))
            {
                return;
            }

            Vector2 position = _contentStartPosition + (local - _pointerStartLocal);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                Vector2 viewSize = ViewExtent().size;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (offset[axis] != 0f && viewSize[axis] > 0f)
                    {
                        position[axis] -= RubberDelta(offset[axis], viewSize[axis]);
                    }
                }
            }

            SetContentAnchoredPosition(position);
        }

        private static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }

            // Unity also forces any pending layout rebuild before this step. Here the content's
            // current rect is used as it is.
            float deltaTime = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!_dragging && deltaTime > 0f && (offset != Vector2.zero || _velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = _velocity[axis];
                        float smoothTime = Mathf.Max(m_Elasticity, 0.0001f);
                        position[axis] = Mathf.SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, smoothTime, float.PositiveInfinity, deltaTime);
                        if (Mathf.Abs(speed) < 1f)
                        {
                            speed = 0f;
                        }

                        _velocity[axis] = speed;
                    }
                    else if (m_Inertia)
                    {
                        _velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
                        if (Mathf.Abs(_velocity[axis]) < 1f)
                        {
                            _velocity[axis] = 0f;
                        }

                        position[axis] += _velocity[axis] * deltaTime;
                    }
                    else
                    {
                        _velocity[axis] = 0f;
                    }
                }

                if (m_MovementType == MovementType.Clamped)
                {
                    offset = CalculateOffset(position - m_Content.anchoredPosition);
                    position += offset;
                }

                SetContentAnchoredPosition(position);
            }

            if (_dragging && m_Inertia && deltaTime > 0f)
            {
                Vector2 newVelocity = (m_Content.anchoredPosition - _prevPosition) / deltaTime;
                _velocity = Vector2.Lerp(_velocity, newVelocity, deltaTime * 10f);
            }

            Extent contentExtent = ContentExtent();
            Extent view = ViewExtent();
            bool changed = !_hasPrevious || m_Content.anchoredPosition != _prevPosition
                || contentExtent.min != _prevContent.min || contentExtent.max != _prevContent.max
                || view.min != _prevView.min || view.max != _prevView.max;
            if (changed)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
            }

            _prevPosition = m_Content.anchoredPosition;
            _prevContent = contentExtent;
            _prevView = view;
            _hasPrevious = true;
        }

        protected override void OnDisable()
        {
            _dragging = false;
            _velocity = Vector2.zero;
            base.OnDisable();
        }
    }
}
