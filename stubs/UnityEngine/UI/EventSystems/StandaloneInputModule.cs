// Stand-in for UnityEngine.EventSystems.StandaloneInputModule (Unity's uGUI package): mouse and
// keyboard/controller navigation read from BaseInput, sent as pointer, drag, scroll, move, submit and
// cancel events.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Each frame Process sends an update event to the selected object. If that event is not used
    /// and navigation is on, it sends a move event from the two axes, and failing that a submit or
    /// cancel event. Mouse handling follows whenever a mouse is present. The left button's pointer
    /// is built first with its own raycast, and the right and middle pointers copy its position and
    /// hit, so all three buttons act on the same object. This stub never reads touches, while
    /// Unity's class also turns touches into pointer events.
    /// </summary>
    public class StandaloneInputModule : PointerInputModule
    {
        private const float DoubleClickTime = 0.3f;

        [SerializeField] private string m_HorizontalAxis = "Horizontal";
        [SerializeField] private string m_VerticalAxis = "Vertical";
        [SerializeField] private string m_SubmitButton = "Submit";
        [SerializeField] private string m_CancelButton = "Cancel";
        [SerializeField] private float m_InputActionsPerSecond = 10f;
        [SerializeField] private float m_RepeatDelay = 0.5f;
        [SerializeField] private bool m_ForceModuleActive;

        private Vector2 _lastMousePosition;
        private Vector2 _mousePosition;
        private float _nextMoveTime;
        private int _consecutiveMoves;
        private Vector2 _lastMoveVector;

        protected StandaloneInputModule()
        {
        }

        public string horizontalAxis { get => m_HorizontalAxis; set => m_HorizontalAxis = value; }
        public string verticalAxis { get => m_VerticalAxis; set => m_VerticalAxis = value; }
        public string submitButton { get => m_SubmitButton; set => m_SubmitButton = value; }
        public string cancelButton { get => m_CancelButton; set => m_CancelButton = value; }
        public float inputActionsPerSecond { get => m_InputActionsPerSecond; set => m_InputActionsPerSecond = value; }
        public float repeatDelay { get => m_RepeatDelay; set => m_RepeatDelay = value; }
        public bool forceModuleActive { get => m_ForceModuleActive; set => m_ForceModuleActive = value; }

        public override void UpdateModule()
        {
            _lastMousePosition = _mousePosition;
            _mousePosition = input.mousePosition;
        }

        public override bool ShouldActivateModule()
        {
            if (!base.ShouldActivateModule())
            {
                return false;
            }

            // Unity's class also activates when a touch has just begun; here only these button,
            // axis and mouse terms count.
            return m_ForceModuleActive
                || input.GetButtonDown(m_SubmitButton)
                || input.GetButtonDown(m_CancelButton)
                || !Mathf.Approximately(input.GetAxisRaw(m_HorizontalAxis), 0f)
                || !Mathf.Approximately(input.GetAxisRaw(m_VerticalAxis), 0f)
                || (_mousePosition - _lastMousePosition).sqrMagnitude > 0f
                || input.GetMouseButtonDown(0);
        }

        // Selects the current selection again, or the first selected object.
        public override void ActivateModule()
        {
            base.ActivateModule();
            _mousePosition = input.mousePosition;
            _lastMousePosition = _mousePosition;
            var toSelect = eventSystem.currentSelectedGameObject;
            if (toSelect == null)
            {
                toSelect = eventSystem.firstSelectedGameObject;
            }

            eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            ClearSelection();
        }

        public override void Process()
        {
            if (!eventSystem.isFocused)
            {
                return;
            }

            bool used = SendUpdateEventToSelectedObject();
            if (eventSystem.sendNavigationEvents)
            {
                if (!used)
                {
                    used |= SendMoveEventToSelectedObject();
                }

                if (!used)
                {
                    SendSubmitEventToSelectedObject();
                }
            }

            // Unity's class tries touch events first and handles the mouse only when no touch was
            // processed; here the mouse-present check alone decides.
            if (input.mousePresent)
            {
                ProcessMouseEvent();
            }
        }

        protected bool SendUpdateEventToSelectedObject()
        {
            var selected = eventSystem.currentSelectedGameObject;
            if (selected == null)
            {
                return false;
            }

            var data = GetBaseEventData();
            ExecuteEvents.Execute(selected, data, ExecuteEvents.updateSelectedHandler);
            return data.used;
        }

        protected bool SendSubmitEventToSelectedObject()
        {
            var selected = eventSystem.currentSelectedGameObject;
            if (selected == null)
            {
                return false;
            }

            var data = GetBaseEventData();
            if (input.GetButtonDown(m_SubmitButton))
            {
                ExecuteEvents.Execute(selected, data, ExecuteEvents.submitHandler);
            }

            if (input.GetButtonDown(m_CancelButton))
            {
                ExecuteEvents.Execute(selected, data, ExecuteEvents.cancelHandler);
            }

            return data.used;
        }

        // A held direction moves once, then again after repeatDelay, then inputActionsPerSecond
        // times a second.
        protected bool SendMoveEventToSelectedObject()
        {
            float time = Time.unscaledTime;
            var movement = new Vector2(input.GetAxisRaw(m_HorizontalAxis), input.GetAxisRaw(m_VerticalAxis));
            if (Mathf.Approximately(movement.x, 0f) && Mathf.Approximately(movement.y, 0f))
            {
                _consecutiveMoves = 0;
                return false;
            }

            bool similarDirection = Vector2.Dot(movement, _lastMoveVector) > 0f;
            if (similarDirection && _consecutiveMoves > 0 && time <= _nextMoveTime)
            {
                return false;
            }

            var axisEventData = GetAxisEventData(movement.x, movement.y, 0.6f);
            if (axisEventData.moveDir != MoveDirection.None)
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);
                if (!similarDirection)
                {
                    _consecutiveMoves = 0;
                }

                _nextMoveTime = time + (_consecutiveMoves == 0 ? m_RepeatDelay : 1f / m_InputActionsPerSecond);
                _consecutiveMoves++;
                _lastMoveVector = movement;
            }
            else
            {
                _consecutiveMoves = 0;
            }

            return axisEventData.used;
        }

        protected void ProcessMouseEvent()
        {
            ProcessMouseEvent(0);
        }

        protected void ProcessMouseEvent(int id)
        {
            PointerEventData left = UpdatePointer(kMouseLeftId, PointerEventData.InputButton.Left, null);
            GameObject over = left.pointerCurrentRaycast.gameObject;

            ProcessPress(left, 0);
            HandlePointerExitAndEnter(left, over);
            ProcessDrag(left);

            ProcessPress(UpdatePointer(kMouseRightId, PointerEventData.InputButton.Right, left), 1);
            ProcessDrag(GetLastPointerEventData(kMouseRightId));
            ProcessPress(UpdatePointer(kMouseMiddleId, PointerEventData.InputButton.Middle, left), 2);
            ProcessDrag(GetLastPointerEventData(kMouseMiddleId));

            if (!Mathf.Approximately(left.scrollDelta.sqrMagnitude, 0f))
            {
                var scrollHandler = ExecuteEvents.GetEventHandler<IScrollHandler>(over);
                ExecuteEvents.ExecuteHierarchy(scrollHandler, left, ExecuteEvents.scrollHandler);
            }
        }

        // Position, delta, scroll and raycast for a mouse button's pointer; the right and middle
        // buttons share the left one's.
        private PointerEventData UpdatePointer(int id, PointerEventData.InputButton button, PointerEventData left)
        {
            bool created = GetPointerData(id, out PointerEventData data, true);
            data.Reset();
            data.button = button;
            if (left != null)
            {
                data.position = left.position;
                data.delta = left.delta;
                data.scrollDelta = left.scrollDelta;
                data.pointerCurrentRaycast = left.pointerCurrentRaycast;
                data.pointerEnter = left.pointerEnter;
                return data;
            }

            Vector2 position = input.mousePosition;
            if (created)
            {
                data.position = position;
            }

            data.delta = position - data.position;
            data.position = position;
            data.scrollDelta = input.mouseScrollDelta;
            eventSystem.RaycastAll(data, m_RaycastResultCache);
            data.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();
            return data;
        }

        private void ProcessPress(PointerEventData data, int button)
        {
            GameObject over = data.pointerCurrentRaycast.gameObject;
            if (input.GetMouseButtonDown(button))
            {
                data.eligibleForClick = true;
                data.delta = Vector2.zero;
                data.dragging = false;
                data.useDragThreshold = true;
                data.pressPosition = data.position;
                data.pointerPressRaycast = data.pointerCurrentRaycast;
                DeselectIfSelectionChanged(over, data);

                GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
                GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (pressed == null)
                {
                    pressed = clickHandler;
                }

                float time = Time.unscaledTime;
                data.clickCount = pressed == data.lastPress && time - data.clickTime < DoubleClickTime ? data.clickCount + 1 : 1;
                data.clickTime = time;
                data.pointerPress = pressed;
                data.rawPointerPress = over;
                data.pointerClick = clickHandler;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
                if (data.pointerDrag != null)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
                }
            }

            if (input.GetMouseButtonUp(button))
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (data.pointerClick != null && data.pointerClick == clickHandler && data.eligibleForClick)
                {
                    ExecuteEvents.Execute(data.pointerClick, data, ExecuteEvents.pointerClickHandler);
                }

                if (data.pointerDrag != null && data.dragging)
                {
                    ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
                }

                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
                data.pointerClick = null;
                if (data.pointerDrag != null && data.dragging)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                }

                data.dragging = false;
                data.pointerDrag = null;
            }
        }

        private void ProcessDrag(PointerEventData data)
        {
            if (data == null || data.pointerDrag == null || !data.IsPointerMoving())
            {
                return;
            }

            if (!data.dragging && ShouldStartDrag(data.pressPosition, data.position, eventSystem.pixelDragThreshold, data.useDragThreshold))
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }

            if (!data.dragging)
            {
                return;
            }

            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }

            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }
    }
}
