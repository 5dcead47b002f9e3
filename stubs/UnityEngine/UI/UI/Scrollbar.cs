// Stand-in for UnityEngine.UI.Scrollbar (Unity's uGUI package): a value in [0, 1] with a handle of the
// given size, moved by dragging or by move events along its axis.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private int m_NumberOfSteps;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        private Vector2 _dragOffset;

        protected Scrollbar()
        {
        }

        public RectTransform handleRect
        {
            get => m_HandleRect;
            set
            {
                m_HandleRect = value;
                UpdateVisuals();
            }
        }

        public Direction direction
        {
            get => m_Direction;
            set
            {
                m_Direction = value;
                UpdateVisuals();
            }
        }

        // Snapped to numberOfSteps when that is above 1.
        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1)
                {
                    v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                }

                return v;
            }
            set => Set(value);
        }

        public float size
        {
            get => m_Size;
            set
            {
                m_Size = Mathf.Clamp01(value);
                UpdateVisuals();
            }
        }

        public int numberOfSteps
        {
            get => m_NumberOfSteps;
            set
            {
                m_NumberOfSteps = value;
                Set(m_Value);
                UpdateVisuals();
            }
        }

        public ScrollEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        private int Axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;

        private bool Reversed => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        private float StepSize => m_NumberOfSteps > 1 ? 1f / (m_NumberOfSteps - 1) : 0.1f;

        public virtual void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool sendCallback = true)
        {
            float current = m_Value;
            m_Value = Mathf.Clamp01(input);
            if (current == value)
            {
                return;
            }

            UpdateVisuals();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(value);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
            UpdateVisuals();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (IsActive())
            {
                UpdateVisuals();
            }
        }

        // The handle covers size of the track, at value along the rest.
        private void UpdateVisuals()
        {
            if (m_HandleRect == null)
            {
                return;
            }

            int axis = Axis;
            float movement = Mathf.Clamp01(value) * (1f - m_Size);
            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.one;
            if (Reversed)
            {
                anchorMin[axis] = 1f - movement - m_Size;
                anchorMax[axis] = 1f - movement;
            }
            else
            {
                anchorMin[axis] = movement;
                anchorMax[axis] = movement + m_Size;
            }

            m_HandleRect.anchorMin = anchorMin;
            m_HandleRect.anchorMax = anchorMax;
        }

        private bool MayDrag(PointerEventData eventData)
        {
            return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            _dragOffset = Vector2.zero;
            if (!MayDrag(eventData) || m_HandleRect == null)
            {
                return;
            }

            if (RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, eventData.enterEventCamera)
                && RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, eventData.pressEventCamera, out Vector2 local))
            {
                _dragOffset = local - m_HandleRect.rect.center;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData) || m_HandleRect == null || !(m_HandleRect.parent is RectTransform track))
            {
                return;
            }

            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(track, eventData.position, eventData.pressEventCamera, out Vector2 local))
            {
                return;
            }

            // The handle's centre runs from half a handle past the track's start to half a handle
            // before its end.
            int axis = Axis;
            float trackSize = track.rect.size[axis];
            float handleSize = trackSize * m_Size;
            float remaining = trackSize - handleSize;
            if (remaining <= 0f)
            {
                return;
            }

            float center = (local - _dragOffset)[axis] - track.rect.position[axis];
            float v = Mathf.Clamp01((center - handleSize * 0.5f) / remaining);
            Set(Reversed ? 1f - v : v);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            eventData.useDragThreshold = false;
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }

            int axis = Axis;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left when axis == 0 && FindSelectableOnLeft() == null:
                    Set(Reversed ? value + StepSize : value - StepSize);
                    break;
                case MoveDirection.Right when axis == 0 && FindSelectableOnRight() == null:
                    Set(Reversed ? value - StepSize : value + StepSize);
                    break;
                case MoveDirection.Up when axis == 1 && FindSelectableOnUp() == null:
                    Set(Reversed ? value - StepSize : value + StepSize);
                    break;
                case MoveDirection.Down when axis == 1 && FindSelectableOnDown() == null:
                    Set(Reversed ? value + StepSize : value - StepSize);
                    break;
                default:
                    base.OnMove(eventData);
                    break;
            }
        }

        public override Selectable FindSelectableOnLeft()
        {
            return navigation.mode == Navigation.Mode.Automatic && Axis == 0 ? null : base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight()
        {
            return navigation.mode == Navigation.Mode.Automatic && Axis == 0 ? null : base.FindSelectableOnRight();
        }

        public override Selectable FindSelectableOnUp()
        {
            return navigation.mode == Navigation.Mode.Automatic && Axis == 1 ? null : base.FindSelectableOnUp();
        }

        public override Selectable FindSelectableOnDown()
        {
            return navigation.mode == Navigation.Mode.Automatic && Axis == 1 ? null : base.FindSelectableOnDown();
        }
    }
}
