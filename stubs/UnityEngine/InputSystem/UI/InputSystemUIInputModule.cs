// Stand-in for UnityEngine.InputSystem.UI.InputSystemUIInputModule (Unity's Input System package): a UI
// input module driven by actions. Each frame (EventSystem.Update -> Process) it sends updateSelected,
// move (with repeat delay/rate), submit and cancel to the selected object, and for the point action's
// pointer: raycasts, enter/exit, down/up/click, drag and scroll. Actions it uses are enabled with it.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        private static readonly List<InputSystemUIInputModule> s_Modules = new List<InputSystemUIInputModule>();

        [SerializeField] private InputActionAsset m_ActionsAsset;
        [SerializeField] private InputActionReference m_PointAction;
        [SerializeField] private InputActionReference m_MoveAction;
        [SerializeField] private InputActionReference m_SubmitAction;
        [SerializeField] private InputActionReference m_CancelAction;
        [SerializeField] private InputActionReference m_LeftClickAction;
        [SerializeField] private InputActionReference m_MiddleClickAction;
        [SerializeField] private InputActionReference m_RightClickAction;
        [SerializeField] private InputActionReference m_ScrollWheelAction;
        [SerializeField] private InputActionReference m_TrackedDevicePositionAction;
        [SerializeField] private InputActionReference m_TrackedDeviceOrientationAction;
        [SerializeField] private float m_MoveRepeatDelay = 0.5f;
        [SerializeField] private float m_MoveRepeatRate = 0.1f;
        [SerializeField] private bool m_DeselectOnBackgroundClick = true;

        [NonSerialized] private readonly Dictionary<int, RaycastResult> _lastRaycasts = new Dictionary<int, RaycastResult>();
        [NonSerialized] private readonly Dictionary<int, ExtendedPointerEventData> _pointers = new Dictionary<int, ExtendedPointerEventData>();
        [NonSerialized] private readonly List<InputAction> _enabledByModule = new List<InputAction>();
        [NonSerialized] private bool _hooked;
        [NonSerialized] private MoveDirection _lastMoveDirection = MoveDirection.None;
        [NonSerialized] private double _lastMoveTime;
        [NonSerialized] private int _consecutiveMoves;

        public InputActionAsset actionsAsset
        {
            get => m_ActionsAsset;
            set
            {
                if (value == m_ActionsAsset)
                {
                    return;
                }
                m_ActionsAsset = value;
                point = Repoint(m_PointAction);
                move = Repoint(m_MoveAction);
                submit = Repoint(m_SubmitAction);
                cancel = Repoint(m_CancelAction);
                leftClick = Repoint(m_LeftClickAction);
                middleClick = Repoint(m_MiddleClickAction);
                rightClick = Repoint(m_RightClickAction);
                scrollWheel = Repoint(m_ScrollWheelAction);
                trackedDevicePosition = Repoint(m_TrackedDevicePositionAction);
                trackedDeviceOrientation = Repoint(m_TrackedDeviceOrientationAction);
            }
        }

        public InputActionReference point
        {
            get => m_PointAction;
            set => Swap(ref m_PointAction, value);
        }

        public InputActionReference move
        {
            get => m_MoveAction;
            set => Swap(ref m_MoveAction, value);
        }

        public InputActionReference submit
        {
            get => m_SubmitAction;
            set => Swap(ref m_SubmitAction, value);
        }

        public InputActionReference cancel
        {
            get => m_CancelAction;
            set => Swap(ref m_CancelAction, value);
        }

        public InputActionReference leftClick
        {
            get => m_LeftClickAction;
            set => Swap(ref m_LeftClickAction, value);
        }

        public InputActionReference middleClick
        {
            get => m_MiddleClickAction;
            set => Swap(ref m_MiddleClickAction, value);
        }

        public InputActionReference rightClick
        {
            get => m_RightClickAction;
            set => Swap(ref m_RightClickAction, value);
        }

        public InputActionReference scrollWheel
        {
            get => m_ScrollWheelAction;
            set => Swap(ref m_ScrollWheelAction, value);
        }

        public InputActionReference trackedDevicePosition
        {
            get => m_TrackedDevicePositionAction;
            set => Swap(ref m_TrackedDevicePositionAction, value);
        }

        public InputActionReference trackedDeviceOrientation
        {
            get => m_TrackedDeviceOrientationAction;
            set => Swap(ref m_TrackedDeviceOrientationAction, value);
        }

        public float moveRepeatDelay
        {
            get => m_MoveRepeatDelay;
            set => m_MoveRepeatDelay = value;
        }

        public float moveRepeatRate
        {
            get => m_MoveRepeatRate;
            set => m_MoveRepeatRate = value;
        }

        public bool deselectOnBackgroundClick
        {
            get => m_DeselectOnBackgroundClick;
            set => m_DeselectOnBackgroundClick = value;
        }

        // The last raycast of the pointer with this id (a pointer's deviceId), or an invalid result.
        public RaycastResult GetLastRaycastResult(int pointerOrTouchId)
        {
            return _lastRaycasts.TryGetValue(pointerOrTouchId, out var result) ? result : default;
        }

        public override bool IsPointerOverGameObject(int pointerOrTouchId)
        {
            if (pointerOrTouchId < 0)
            {
                foreach (var pointer in _pointers.Values)
                {
                    if (pointer.pointerEnter != null)
                    {
                        return true;
                    }
                }
                return false;
            }
            return _pointers.TryGetValue(pointerOrTouchId, out var data) && data.pointerEnter != null;
        }

        // Builds an asset like the Input System's default UI actions and points every action at it.
        public void AssignDefaultActions()
        {
            // Unity's version of this method loads its full default UI actions, which include
            // touch, joystick and XR bindings and tracked-device actions. This stub adds only the
            // actions and bindings below and leaves trackedDevicePosition and
            // trackedDeviceOrientation unassigned.
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            asset.name = "DefaultInputActions";
            var ui = asset.AddActionMap("UI");
            var navigate = ui.AddAction("Navigate", InputActionType.PassThrough);
            navigate.AddBinding("<Gamepad>/leftStick");
            navigate.AddBinding("<Gamepad>/dpad");
            navigate.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/w").With("Up", "<Keyboard>/upArrow")
                .With("Down", "<Keyboard>/s").With("Down", "<Keyboard>/downArrow")
                .With("Left", "<Keyboard>/a").With("Left", "<Keyboard>/leftArrow")
                .With("Right", "<Keyboard>/d").With("Right", "<Keyboard>/rightArrow");
            ui.AddAction("Submit", InputActionType.Button, "*/{Submit}");
            ui.AddAction("Cancel", InputActionType.Button, "*/{Cancel}");
            ui.AddAction("Point", InputActionType.PassThrough, "<Pointer>/position");
            ui.AddAction("Click", InputActionType.PassThrough, "<Mouse>/leftButton");
            ui.AddAction("ScrollWheel", InputActionType.PassThrough, "<Mouse>/scroll");
            ui.AddAction("MiddleClick", InputActionType.PassThrough, "<Mouse>/middleButton");
            ui.AddAction("RightClick", InputActionType.PassThrough, "<Mouse>/rightButton");
            m_ActionsAsset = asset;
            move = InputActionReference.Create(navigate);
            submit = InputActionReference.Create(ui.FindAction("Submit"));
            cancel = InputActionReference.Create(ui.FindAction("Cancel"));
            point = InputActionReference.Create(ui.FindAction("Point"));
            leftClick = InputActionReference.Create(ui.FindAction("Click"));
            scrollWheel = InputActionReference.Create(ui.FindAction("ScrollWheel"));
            middleClick = InputActionReference.Create(ui.FindAction("MiddleClick"));
            rightClick = InputActionReference.Create(ui.FindAction("RightClick"));
        }

        public void UnassignActions()
        {
            point = null;
            move = null;
            submit = null;
            cancel = null;
            leftClick = null;
            middleClick = null;
            rightClick = null;
            scrollWheel = null;
            trackedDevicePosition = null;
            trackedDeviceOrientation = null;
            m_ActionsAsset = null;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Modules.Contains(this))
            {
                s_Modules.Add(this);
            }
            _hooked = true;
            foreach (var reference in References())
            {
                EnableAction(reference);
            }
        }

        protected override void OnDisable()
        {
            _hooked = false;
            foreach (var action in _enabledByModule.ToArray())
            {
                action.Disable();
            }
            _enabledByModule.Clear();
            foreach (var pointer in _pointers.Values)
            {
                HandlePointerExitAndEnter(pointer, null);
            }
            _pointers.Clear();
            s_Modules.Remove(this);
            base.OnDisable();
        }

        public override void Process()
        {
            var system = eventSystem;
            if (system == null)
            {
                return;
            }
            ProcessNavigation(system);
            ProcessPointer(system);
        }

        internal static void ResetStandIn()
        {
            s_Modules.Clear();
        }

        private void ProcessNavigation(EventSystem system)
        {
            var selected = system.currentSelectedGameObject;
            if (selected != null)
            {
                ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.updateSelectedHandler);
            }
            if (!system.sendNavigationEvents)
            {
                return;
            }
            var moveAction = ActionOf(m_MoveAction);
            if (moveAction != null && moveAction.enabled)
            {
                var vector = moveAction.ReadValue<Vector2>();
                var direction = DetermineMoveDirection(vector.x, vector.y);
                if (direction == MoveDirection.None)
                {
                    _lastMoveDirection = MoveDirection.None;
                    _consecutiveMoves = 0;
                }
                else
                {
                    var now = Time.unscaledTimeAsDouble;
                    var send = direction != _lastMoveDirection
                        || now - _lastMoveTime >= (_consecutiveMoves == 1 ? m_MoveRepeatDelay : m_MoveRepeatRate);
                    if (send)
                    {
                        var axis = GetAxisEventData(vector.x, vector.y, 0.6f);
                        selected = system.currentSelectedGameObject;
                        if (selected != null)
                        {
                            ExecuteEvents.Execute(selected, axis, ExecuteEvents.moveHandler);
                        }
                        _consecutiveMoves = direction != _lastMoveDirection ? 1 : _consecutiveMoves + 1;
                        _lastMoveDirection = direction;
                        _lastMoveTime = now;
                    }
                }
            }
            var submitAction = ActionOf(m_SubmitAction);
            if (submitAction != null && submitAction.WasPressedThisFrame())
            {
                selected = system.currentSelectedGameObject;
                if (selected != null)
                {
                    ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.submitHandler);
                }
            }
            var cancelAction = ActionOf(m_CancelAction);
            if (cancelAction != null && cancelAction.WasPressedThisFrame())
            {
                selected = system.currentSelectedGameObject;
                if (selected != null)
                {
                    ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.cancelHandler);
                }
            }
        }

        private void ProcessPointer(EventSystem system)
        {
            var pointAction = ActionOf(m_PointAction);
            var clickAction = ActionOf(m_LeftClickAction);
            var device = pointAction?.activeControl?.device ?? clickAction?.activeControl?.device ?? Pointer.current;
            if (!(device is Pointer pointer) || !pointer.added)
            {
                return;
            }
            var id = pointer.deviceId;
            if (!_pointers.TryGetValue(id, out var data))
            {
                // This stub records every pointer as MouseOrPen, with the device id as its
                // pointerId. Unity's module gives each touch its own pointer of type Touch and
                // also handles tracked devices; this stub does neither.
                data = new ExtendedPointerEventData(system)
                {
                    pointerId = id,
                    device = pointer,
                    pointerType = UIPointerType.MouseOrPen,
                };
                _pointers.Add(id, data);
            }
            var position = pointAction != null && pointAction.enabled && pointAction.activeControl != null
                ? pointAction.ReadValue<Vector2>()
                : pointer.position.ReadValue();
            data.delta = position - data.position;
            data.position = position;
            data.button = PointerEventData.InputButton.Left;
            data.scrollDelta = Vector2.zero;

            system.RaycastAll(data, m_RaycastResultCache);
            var raycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();
            data.pointerCurrentRaycast = raycast;
            _lastRaycasts[id] = raycast;
            var target = raycast.gameObject;
            HandlePointerExitAndEnter(data, target);

            // Only the left click action, or the pointer's press control, drives press and
            // release. The middleClick and rightClick actions are enabled with the module but
            // never read here, unlike Unity's module, which sends Middle and Right button events.
            var pressed = clickAction != null && clickAction.enabled ? clickAction.WasPressedThisFrame() : pointer.press.wasPressedThisFrame;
            var released = clickAction != null && clickAction.enabled ? clickAction.WasReleasedThisFrame() : pointer.press.wasReleasedThisFrame;
            if (pressed)
            {
                Press(system, data, target, raycast);
            }
            if (data.pointerPress != null || data.pointerDrag != null)
            {
                Drag(system, data);
            }
            if (released)
            {
                Release(data, target);
            }

            var scrollAction = ActionOf(m_ScrollWheelAction);
            if (scrollAction != null && scrollAction.enabled && scrollAction.activeControl != null)
            {
                var scroll = scrollAction.ReadValue<Vector2>();
                if (scroll != Vector2.zero)
                {
                    data.scrollDelta = scroll;
                    var scrollHandler = ExecuteEvents.GetEventHandler<IScrollHandler>(target);
                    ExecuteEvents.ExecuteHierarchy(scrollHandler, data, ExecuteEvents.scrollHandler);
                }
            }
        }

        private void Press(EventSystem system, ExtendedPointerEventData data, GameObject target, RaycastResult raycast)
        {
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;
            data.pointerPressRaycast = raycast;
            if (m_DeselectOnBackgroundClick && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
            {
                system.SetSelectedGameObject(null, data);
            }
            var pressHandler = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (pressHandler == null)
            {
                pressHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }
            var now = Time.unscaledTime;
            if (pressHandler != null && pressHandler == data.lastPress && now - data.clickTime < 0.3f)
            {
                data.clickCount++;
            }
            else
            {
                data.clickCount = 1;
            }
            data.clickTime = now;
            data.pointerPress = pressHandler;
            data.rawPointerPress = target;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
        }

        private void Drag(EventSystem system, ExtendedPointerEventData data)
        {
            if (data.pointerDrag == null)
            {
                return;
            }
            if (!data.dragging && (!data.useDragThreshold || (data.pressPosition - data.position).sqrMagnitude >= system.pixelDragThreshold * system.pixelDragThreshold))
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (data.dragging && data.delta != Vector2.zero)
            {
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

        private void Release(ExtendedPointerEventData data, GameObject target)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            }
            else if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
            }
            if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.dragging = false;
            data.pointerDrag = null;
        }

        private void Swap(ref InputActionReference field, InputActionReference value)
        {
            if (field == value)
            {
                return;
            }
            var old = ActionOf(field);
            if (old != null && _enabledByModule.Remove(old) && !IsUsedElsewhere(old, field))
            {
                old.Disable();
            }
            field = value;
            if (_hooked)
            {
                EnableAction(value);
            }
        }

        private bool IsUsedElsewhere(InputAction action, InputActionReference except)
        {
            foreach (var reference in References())
            {
                if (reference != except && ActionOf(reference) == action)
                {
                    return true;
                }
            }
            return false;
        }

        private void EnableAction(InputActionReference reference)
        {
            var action = ActionOf(reference);
            if (action == null || action.enabled)
            {
                return;
            }
            action.Enable();
            _enabledByModule.Add(action);
        }

        private InputActionReference Repoint(InputActionReference reference)
        {
            var action = ActionOf(reference);
            if (action == null || m_ActionsAsset == null)
            {
                return reference;
            }
            var found = m_ActionsAsset.FindAction(action.actionMap != null ? $"{action.actionMap.name}/{action.name}" : action.name);
            return found != null ? InputActionReference.Create(found) : null;
        }

        private IEnumerable<InputActionReference> References()
        {
            yield return m_PointAction;
            yield return m_MoveAction;
            yield return m_SubmitAction;
            yield return m_CancelAction;
            yield return m_LeftClickAction;
            yield return m_MiddleClickAction;
            yield return m_RightClickAction;
            yield return m_ScrollWheelAction;
            yield return m_TrackedDevicePositionAction;
            yield return m_TrackedDeviceOrientationAction;
        }

        private static InputAction ActionOf(InputActionReference reference) => reference != null ? reference.action : null;
    }
}
