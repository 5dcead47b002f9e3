// Stand-in for UnityEngine.InputSystem.UI.VirtualMouseInput (Unity's Input System package): a component
// that adds a "VirtualMouse" Mouse device while enabled (removed again on disable), moves it from a
// stick action after every input update (cursorSpeed pixels per second, clamped to the screen), presses
// its buttons from the button actions, scrolls from the scroll action, and keeps the software cursor's
// RectTransform on the position.
using System;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;

namespace UnityEngine.InputSystem.UI
{
    public class VirtualMouseInput : MonoBehaviour
    {
        public enum CursorMode
        {
            SoftwareCursor,
            HardwareCursorIfAvailable,
        }

        [SerializeField] private CursorMode m_CursorMode;
        [SerializeField] private Graphic m_CursorGraphic;
        [SerializeField] private RectTransform m_CursorTransform;
        [SerializeField] private float m_CursorSpeed = 400;
        [SerializeField] private float m_ScrollSpeed = 45;
        [SerializeField] private InputActionProperty m_StickAction;
        [SerializeField] private InputActionProperty m_LeftButtonAction;
        [SerializeField] private InputActionProperty m_MiddleButtonAction;
        [SerializeField] private InputActionProperty m_RightButtonAction;
        [SerializeField] private InputActionProperty m_ForwardButtonAction;
        [SerializeField] private InputActionProperty m_BackButtonAction;
        [SerializeField] private InputActionProperty m_ScrollWheelAction;

        [NonSerialized] private Mouse _virtualMouse;
        [NonSerialized] private Action _onAfterUpdate;
        [NonSerialized] private Action<InputAction.CallbackContext> _onButton;

        public CursorMode cursorMode
        {
            get => m_CursorMode;
            set
            {
                m_CursorMode = value;
                UpdateCursorGraphic();
            }
        }

        public Graphic cursorGraphic
        {
            get => m_CursorGraphic;
            set
            {
                m_CursorGraphic = value;
                UpdateCursorGraphic();
            }
        }

        public RectTransform cursorTransform
        {
            get => m_CursorTransform;
            set => m_CursorTransform = value;
        }

        public float cursorSpeed
        {
            get => m_CursorSpeed;
            set => m_CursorSpeed = value;
        }

        public float scrollSpeed
        {
            get => m_ScrollSpeed;
            set => m_ScrollSpeed = value;
        }

        public Mouse virtualMouse => _virtualMouse;

        public InputActionProperty stickAction
        {
            get => m_StickAction;
            set => m_StickAction = value;
        }

        public InputActionProperty leftButtonAction
        {
            get => m_LeftButtonAction;
            set => m_LeftButtonAction = value;
        }

        public InputActionProperty middleButtonAction
        {
            get => m_MiddleButtonAction;
            set => m_MiddleButtonAction = value;
        }

        public InputActionProperty rightButtonAction
        {
            get => m_RightButtonAction;
            set => m_RightButtonAction = value;
        }

        public InputActionProperty forwardButtonAction
        {
            get => m_ForwardButtonAction;
            set => m_ForwardButtonAction = value;
        }

        public InputActionProperty backButtonAction
        {
            get => m_BackButtonAction;
            set => m_BackButtonAction = value;
        }

        public InputActionProperty scrollWheelAction
        {
            get => m_ScrollWheelAction;
            set => m_ScrollWheelAction = value;
        }

        protected void OnEnable()
        {
            if (_virtualMouse == null)
            {
                _virtualMouse = InputSystem.AddDevice<Mouse>("VirtualMouse");
            }
            else if (!_virtualMouse.added)
            {
                InputSystem.AddDevice(_virtualMouse);
            }
            if (m_CursorTransform != null)
            {
                InputState.Change(_virtualMouse.position, m_CursorTransform.anchoredPosition * CanvasScale());
            }
            _onAfterUpdate = _onAfterUpdate ?? UpdateMotion;
            _onButton = _onButton ?? OnButtonAction;
            InputSystem.onAfterUpdate += _onAfterUpdate;
            m_StickAction.action?.Enable();
            m_ScrollWheelAction.action?.Enable();
            foreach (var action in ButtonActions())
            {
                if (action == null)
                {
                    continue;
                }
                action.started += _onButton;
                action.performed += _onButton;
                action.canceled += _onButton;
                action.Enable();
            }
            UpdateCursorGraphic();
        }

        protected void OnDisable()
        {
            if (_virtualMouse != null && _virtualMouse.added)
            {
                InputSystem.RemoveDevice(_virtualMouse);
            }
            if (_onAfterUpdate != null)
            {
                InputSystem.onAfterUpdate -= _onAfterUpdate;
            }
            m_StickAction.action?.Disable();
            m_ScrollWheelAction.action?.Disable();
            foreach (var action in ButtonActions())
            {
                if (action == null)
                {
                    continue;
                }
                action.started -= _onButton;
                action.performed -= _onButton;
                action.canceled -= _onButton;
                action.Disable();
            }
        }

        private InputAction[] ButtonActions() => new[]
        {
            m_LeftButtonAction.action, m_MiddleButtonAction.action, m_RightButtonAction.action,
            m_ForwardButtonAction.action, m_BackButtonAction.action,
        };

        private void OnButtonAction(InputAction.CallbackContext context)
        {
            if (_virtualMouse == null || !_virtualMouse.added)
            {
                return;
            }
            var action = context.action;
            Controls.ButtonControl button;
            if (action == m_LeftButtonAction.action)
            {
                button = _virtualMouse.leftButton;
            }
            else if (action == m_RightButtonAction.action)
            {
                button = _virtualMouse.rightButton;
            }
            else if (action == m_MiddleButtonAction.action)
            {
                button = _virtualMouse.middleButton;
            }
            else if (action == m_ForwardButtonAction.action)
            {
                button = _virtualMouse.forwardButton;
            }
            else if (action == m_BackButtonAction.action)
            {
                button = _virtualMouse.backButton;
            }
            else
            {
                return;
            }
            var pressed = context.control is Controls.ButtonControl source ? source.isPressed : context.ReadValueAsButton();
            if (button.isPressed != pressed)
            {
                InputState.Change(button, pressed ? 1f : 0f);
            }
        }

        private void UpdateMotion()
        {
            if (_virtualMouse == null || !_virtualMouse.added)
            {
                return;
            }
            var stick = m_StickAction.action;
            var move = stick != null && stick.enabled ? stick.ReadValue<Vector2>() : Vector2.zero;
            if (move.sqrMagnitude > 0)
            {
                var delta = move * (m_CursorSpeed * Time.unscaledDeltaTime);
                var position = _virtualMouse.position.ReadValue() + delta;
                position.x = Mathf.Clamp(position.x, 0, Screen.width);
                position.y = Mathf.Clamp(position.y, 0, Screen.height);
                InputState.Change(_virtualMouse.position, position);
                InputState.Change(_virtualMouse.delta, delta);
                if (m_CursorTransform != null && m_CursorMode == CursorMode.SoftwareCursor)
                {
                    m_CursorTransform.anchoredPosition = position / CanvasScale();
                }
            }
            else if (_virtualMouse.delta.ReadValue() != Vector2.zero)
            {
                InputState.Change(_virtualMouse.delta, Vector2.zero);
            }
            var scrollAction = m_ScrollWheelAction.action;
            var scroll = scrollAction != null && scrollAction.enabled ? scrollAction.ReadValue<Vector2>() * m_ScrollSpeed : Vector2.zero;
            if (scroll != _virtualMouse.scroll.ReadValue())
            {
                InputState.Change(_virtualMouse.scroll, scroll);
            }
        }

        private float CanvasScale()
        {
            var canvas = m_CursorTransform != null ? m_CursorTransform.GetComponentInParent<Canvas>() : null;
            return canvas != null && canvas.scaleFactor > 0 ? canvas.scaleFactor : 1f;
        }

        private void UpdateCursorGraphic()
        {
            if (m_CursorGraphic == null)
            {
                return;
            }
            // In HardwareCursorIfAvailable mode this stub only hides the cursor graphic when some
            // other mouse is current, and it keeps moving its own virtual device. It never warps a
            // system pointer, whereas the package moves the hardware cursor with
            // WarpCursorPosition.
            var hardware = m_CursorMode == CursorMode.HardwareCursorIfAvailable && Mouse.current != null && Mouse.current != _virtualMouse;
            m_CursorGraphic.enabled = !hardware;
        }
    }
}
