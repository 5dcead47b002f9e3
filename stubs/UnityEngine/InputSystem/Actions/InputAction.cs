// Stand-in for UnityEngine.InputSystem.InputAction and InputAction.CallbackContext (Unity's Input System
// package). Controls are resolved from the bindings' effective paths against the added devices (limited
// by the map/asset devices and binding mask). Each input update, changed bound controls drive the
// phases: default Value (started, performed on each change, canceled at rest), Button (started,
// performed at the press point, canceled on release), PassThrough (performed on each change), and the
// hold, press and tap interactions, with times from the host clock.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public sealed class InputAction : ICloneable, IDisposable
    {
        [SerializeField] internal string m_Name;
        [SerializeField] internal InputActionType m_Type;
        [SerializeField] internal string m_ExpectedControlType;
        [SerializeField] internal string m_Id;
        [SerializeField] internal string m_Processors;
        [SerializeField] internal string m_Interactions;
        [SerializeField] internal List<InputBinding> m_Bindings = new List<InputBinding>();

        [NonSerialized] internal InputActionMap m_ActionMap;
        [NonSerialized] internal bool m_Enabled;
        [NonSerialized] internal bool m_Resolved;
        [NonSerialized] private InputBinding[] _bindingsCache;
        [NonSerialized] private List<BindingState> _states = new List<BindingState>();
        [NonSerialized] private InputControl[] _controls = Array.Empty<InputControl>();
        [NonSerialized] private InputActionPhase _phase = InputActionPhase.Waiting;
        [NonSerialized] private BindingState _active;
        [NonSerialized] private InputControl _activeControl;
        [NonSerialized] private double _startTime;
        [NonSerialized] private double _time;
        [NonSerialized] private double _timeoutAt = -1;
        [NonSerialized] private float _timeoutDuration;
        [NonSerialized] private bool _pressed;
        [NonSerialized] private bool _initialCheckPending;
        [NonSerialized] private uint _performedUpdate;
        [NonSerialized] private uint _pressedUpdate;
        [NonSerialized] private uint _releasedUpdate;
        [NonSerialized] private uint _canceledUpdate;
        [NonSerialized] private Action<CallbackContext> _started;
        [NonSerialized] private Action<CallbackContext> _performed;
        [NonSerialized] private Action<CallbackContext> _canceled;

        public InputAction()
        {
        }

        public InputAction(string name = null, InputActionType type = default, string binding = null,
            string interactions = null, string processors = null, string expectedControlType = null)
        {
            m_Name = name;
            m_Type = type;
            m_Interactions = interactions;
            m_Processors = processors;
            m_ExpectedControlType = expectedControlType;
            if (!string.IsNullOrEmpty(binding))
            {
                AddBindingInternal(new InputBinding(binding));
            }
        }

        public event Action<CallbackContext> started
        {
            add => _started += value;
            remove => _started -= value;
        }

        public event Action<CallbackContext> performed
        {
            add => _performed += value;
            remove => _performed -= value;
        }

        public event Action<CallbackContext> canceled
        {
            add => _canceled += value;
            remove => _canceled -= value;
        }

        public string name => m_Name;

        public InputActionType type => m_Type;

        public Guid id
        {
            get
            {
                if (string.IsNullOrEmpty(m_Id))
                {
                    m_Id = Guid.NewGuid().ToString();
                }
                return new Guid(m_Id);
            }
        }

        public string expectedControlType
        {
            get => m_ExpectedControlType;
            set => m_ExpectedControlType = value;
        }

        public string processors => m_Processors;

        public string interactions => m_Interactions;

        public InputActionMap actionMap => m_ActionMap;

        public ReadOnlyArray<InputBinding> bindings => _bindingsCache ?? (_bindingsCache = m_Bindings.ToArray());

        public ReadOnlyArray<InputControl> controls
        {
            get
            {
                EnsureResolved();
                return _controls;
            }
        }

        public InputActionPhase phase => m_Enabled ? _phase : InputActionPhase.Disabled;

        public bool enabled => m_Enabled;

        public bool triggered => WasPerformedThisFrame();

        public InputControl activeControl => m_Enabled ? _activeControl : null;

        public Type activeValueType => _active?.ReadValue()?.GetType();

        public bool wantsInitialStateCheck => m_Type == InputActionType.Value;

        public void Enable()
        {
            if (EnableInternal())
            {
                InputSystem.NotifyActionChange(this, InputActionChange.ActionEnabled);
            }
        }

        public void Disable()
        {
            if (DisableInternal())
            {
                InputSystem.NotifyActionChange(this, InputActionChange.ActionDisabled);
            }
        }

        // Cancels what is in progress and goes back to waiting, keeping the action enabled.
        public void Reset()
        {
            if (!m_Enabled)
            {
                return;
            }
            if (IsInProgress())
            {
                Fire(InputActionPhase.Canceled, _activeControl, InputActionPhase.Waiting);
            }
            ClearProgress();
            foreach (var state in _states)
            {
                state.CaptureCurrent();
            }
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!m_Enabled || _active == null)
            {
                return default;
            }
            // The value comes straight from the active state's controls. The action's and the
            // bindings' processors text is stored but never applied here, unlike the Input System,
            // which runs those processors on the value before returning it.
            return ConvertValue<TValue>(_active.ReadValue(), this, _activeControl);
        }

        public object ReadValueAsObject() => m_Enabled ? _active?.ReadValue() : null;

        public float GetControlMagnitude() => m_Enabled && _active != null ? _active.Magnitude() : 0;

        public bool IsPressed() => m_Enabled && _pressed;

        public bool IsInProgress() => m_Enabled && (_phase == InputActionPhase.Started || _phase == InputActionPhase.Performed);

        public bool WasPressedThisFrame() => m_Enabled && _pressedUpdate != 0 && _pressedUpdate == InputSystem.s_UpdateCount;

        public bool WasReleasedThisFrame() => m_Enabled && _releasedUpdate != 0 && _releasedUpdate == InputSystem.s_UpdateCount;

        public bool WasPerformedThisFrame() => m_Enabled && _performedUpdate != 0 && _performedUpdate == InputSystem.s_UpdateCount;

        public bool WasCompletedThisFrame() => m_Enabled && _canceledUpdate != 0 && _canceledUpdate == InputSystem.s_UpdateCount;

        // 0..1 progress of a running hold or tap timeout; 1 once performed, 0 otherwise.
        public float GetTimeoutCompletionPercentage()
        {
            if (!m_Enabled)
            {
                return 0;
            }
            if (_phase == InputActionPhase.Performed)
            {
                return 1;
            }
            if (_phase == InputActionPhase.Started && _timeoutAt >= 0 && _timeoutDuration > 0)
            {
                return Mathf.Clamp01((float)((InputSystem.CurrentTime - _startTime) / _timeoutDuration));
            }
            return 0;
        }

        public InputAction Clone()
        {
            var clone = new InputAction(m_Name, m_Type, null, m_Interactions, m_Processors, m_ExpectedControlType);
            clone.m_Bindings.AddRange(m_Bindings);
            return clone;
        }

        object ICloneable.Clone() => Clone();

        public void Dispose()
        {
            Disable();
            m_Resolved = false;
            InputSystem.s_ResolvedActions.Remove(this);
        }

        public override string ToString()
        {
            var text = m_ActionMap != null ? $"{m_ActionMap.name}/{m_Name}" : m_Name ?? "<Unnamed>";
            if (m_Resolved && _controls.Length > 0)
            {
                text += "[" + string.Join(",", _controls.Select(c => c.path)) + "]";
            }
            return text;
        }

        internal double StartTime => _startTime;

        internal double EventTime => _time;

        internal IInputInteraction ActiveInteraction => _active?.interaction;

        // The object told about bound control changes: the asset, else the map, else this action.
        internal object Owner => (object)m_ActionMap?.m_Asset ?? (object)m_ActionMap ?? this;

        internal int AddBindingInternal(InputBinding binding)
        {
            if (string.IsNullOrEmpty(binding.m_Action))
            {
                binding.m_Action = m_Name;
            }
            if (string.IsNullOrEmpty(binding.m_Id))
            {
                binding.m_Id = Guid.NewGuid().ToString();
            }
            m_Bindings.Add(binding);
            OnBindingsChanged();
            return m_Bindings.Count - 1;
        }

        internal void SetBinding(int index, InputBinding binding)
        {
            m_Bindings[index] = binding;
            OnBindingsChanged();
        }

        internal void OnBindingsChanged()
        {
            _bindingsCache = null;
            if (m_Resolved)
            {
                InputSystem.ReresolveActions(new[] { this });
            }
        }

        internal void EnsureResolved()
        {
            if (!m_Resolved)
            {
                Resolve();
            }
        }

        internal BindingState[] States
        {
            get
            {
                EnsureResolved();
                return _states.ToArray();
            }
        }

        // First binding index whose resolved controls include the control, or -1.
        internal int BindingIndexForControl(InputControl control)
        {
            if (control == null)
            {
                return -1;
            }
            EnsureResolved();
            foreach (var state in _states)
            {
                foreach (var part in state.parts)
                {
                    if (part.control == control)
                    {
                        return part.bindingIndex;
                    }
                }
            }
            return -1;
        }

        internal InputControl FirstControlForBinding(int bindingIndex)
        {
            EnsureResolved();
            foreach (var state in _states)
            {
                foreach (var part in state.parts)
                {
                    if (part.bindingIndex == bindingIndex)
                    {
                        return part.control;
                    }
                }
            }
            return null;
        }

        internal bool EnableInternal()
        {
            if (m_Enabled)
            {
                return false;
            }
            EnsureResolved();
            foreach (var state in _states)
            {
                state.CaptureCurrent();
            }
            m_Enabled = true;
            ClearProgress();
            _initialCheckPending = m_Type == InputActionType.Value;
            InputSystem.s_EnabledActions.Add(this);
            return true;
        }

        internal bool DisableInternal()
        {
            if (!m_Enabled)
            {
                return false;
            }
            if (IsInProgress())
            {
                Fire(InputActionPhase.Canceled, _activeControl, InputActionPhase.Waiting);
            }
            m_Enabled = false;
            ClearProgress();
            _phase = InputActionPhase.Waiting;
            InputSystem.s_EnabledActions.Remove(this);
            return true;
        }

        internal void ResetStandIn()
        {
            m_Enabled = false;
            m_Resolved = false;
            ClearProgress();
            _states = new List<BindingState>();
            _controls = Array.Empty<InputControl>();
        }

        // Finds the controls of every binding; keeps the last seen values of controls still bound.
        internal void Resolve()
        {
            var previous = new Dictionary<(int, InputControl), object>();
            foreach (var state in _states)
            {
                foreach (var part in state.parts)
                {
                    previous[(part.bindingIndex, part.control)] = part.last;
                }
            }
            var states = new List<BindingState>();
            var devices = EffectiveDevices();
            BindingState composite = null;
            for (var i = 0; i < m_Bindings.Count; i++)
            {
                var binding = m_Bindings[i];
                if (binding.isComposite)
                {
                    composite = new BindingState(i, binding.effectivePath, InteractionsFor(binding));
                    states.Add(composite);
                    continue;
                }
                if (binding.isPartOfComposite)
                {
                    if (composite != null && PassesMasks(binding))
                    {
                        foreach (var control in FindControls(binding.effectivePath, devices))
                        {
                            composite.parts.Add(new BindingState.Part(binding.name, i, control));
                        }
                    }
                    continue;
                }
                composite = null;
                if (!PassesMasks(binding))
                {
                    continue;
                }
                foreach (var control in FindControls(binding.effectivePath, devices))
                {
                    var state = new BindingState(i, null, InteractionsFor(binding));
                    state.parts.Add(new BindingState.Part(null, i, control));
                    states.Add(state);
                }
            }
            states.RemoveAll(s => s.parts.Count == 0);
            foreach (var state in states)
            {
                foreach (var part in state.parts)
                {
                    part.last = previous.TryGetValue((part.bindingIndex, part.control), out var last)
                        ? last
                        : part.control.ReadDefaultValueAsObject();
                }
            }
            var oldActive = _active;
            _states = states;
            _controls = states.SelectMany(s => s.parts).Select(p => p.control).Distinct().ToArray();
            m_Resolved = true;
            InputSystem.s_ResolvedActions.Add(this);
            if (!m_Enabled || oldActive == null)
            {
                _active = null;
                return;
            }
            _active = states.FirstOrDefault(s => s.bindingIndex == oldActive.bindingIndex && s.parts.Any(p => p.control == _activeControl));
            if (_active == null && IsInProgress())
            {
                Fire(InputActionPhase.Canceled, _activeControl, InputActionPhase.Waiting);
            }
        }

        internal void RunInitialStateCheck()
        {
            if (!_initialCheckPending || !m_Enabled)
            {
                return;
            }
            _initialCheckPending = false;
            foreach (var state in _states.ToArray())
            {
                if (state.Magnitude() > 0)
                {
                    ProcessState(state, state.parts.FirstOrDefault(p => p.control.EvaluateMagnitude() > 0)?.control ?? state.parts[0].control);
                    if (!m_Enabled)
                    {
                        return;
                    }
                }
            }
        }

        internal void ProcessDeviceChange(InputDevice device)
        {
            foreach (var state in _states.ToArray())
            {
                InputControl changed = null;
                foreach (var part in state.parts)
                {
                    if (part.control.device != device)
                    {
                        continue;
                    }
                    var value = part.control.ReadValueAsObject();
                    if (!Equals(value, part.last))
                    {
                        part.last = value;
                        changed = changed ?? part.control;
                    }
                }
                if (changed != null)
                {
                    ProcessState(state, changed);
                    if (!m_Enabled)
                    {
                        return;
                    }
                }
            }
        }

        internal void ProcessTimeout(double now)
        {
            if (!m_Enabled || _timeoutAt < 0 || now < _timeoutAt || _phase != InputActionPhase.Started)
            {
                return;
            }
            _timeoutAt = -1;
            switch (_active?.interaction)
            {
                case HoldInteraction _:
                    Fire(InputActionPhase.Performed, _activeControl, InputActionPhase.Performed);
                    break;
                case TapInteraction _:
                    Fire(InputActionPhase.Canceled, _activeControl, InputActionPhase.Waiting);
                    break;
            }
        }

        private void ProcessState(BindingState state, InputControl control)
        {
            state.lastControl = control;
            var magnitude = state.Magnitude();
            if (m_Type == InputActionType.PassThrough && state.interaction == null)
            {
                _active = state;
                Fire(InputActionPhase.Performed, control, InputActionPhase.Performed);
                UpdatePressed(state);
                return;
            }
            if (_active != null && _active != state)
            {
                if (m_Type == InputActionType.Value && state.interaction == null && magnitude > _active.Magnitude())
                {
                    _active = state;
                    Fire(InputActionPhase.Performed, control, InputActionPhase.Started);
                }
                UpdatePressed(state);
                return;
            }
            var pressPoint = PressPoint(state);
            var releasePoint = pressPoint * InputSystem.settings.buttonReleaseThreshold;
            switch (state.interaction)
            {
                case HoldInteraction hold:
                    ProcessHold(state, control, magnitude, pressPoint, releasePoint, hold.duration > 0 ? hold.duration : InputSystem.settings.defaultHoldTime);
                    break;
                case TapInteraction tap:
                    ProcessTap(state, control, magnitude, pressPoint, releasePoint, tap.duration > 0 ? tap.duration : InputSystem.settings.defaultTapTime);
                    break;
                case PressInteraction press:
                    ProcessPress(state, control, magnitude, pressPoint, releasePoint, press.behavior);
                    break;
                default:
                    if (m_Type == InputActionType.Value)
                    {
                        ProcessDefaultValue(state, control, magnitude);
                    }
                    else
                    {
                        ProcessDefaultButton(state, control, magnitude, pressPoint, releasePoint);
                    }
                    break;
            }
            if (m_Enabled)
            {
                UpdatePressed(state);
            }
        }

        private void ProcessDefaultValue(BindingState state, InputControl control, float magnitude)
        {
            if (magnitude > 0)
            {
                if (_phase == InputActionPhase.Waiting)
                {
                    _active = state;
                    Fire(InputActionPhase.Started, control, InputActionPhase.Started);
                    if (!m_Enabled)
                    {
                        return;
                    }
                }
                Fire(InputActionPhase.Performed, control, InputActionPhase.Started);
                return;
            }
            if (_active != state)
            {
                return;
            }
            var other = _states.Where(s => s != state && s.Magnitude() > 0).OrderByDescending(s => s.Magnitude()).FirstOrDefault();
            if (other != null)
            {
                _active = other;
                Fire(InputActionPhase.Performed, other.lastControl ?? other.parts[0].control, InputActionPhase.Started);
                return;
            }
            Fire(InputActionPhase.Canceled, control, InputActionPhase.Waiting);
        }

        private void ProcessDefaultButton(BindingState state, InputControl control, float magnitude, float pressPoint, float releasePoint)
        {
            switch (_phase)
            {
                case InputActionPhase.Waiting:
                    if (magnitude <= 0)
                    {
                        return;
                    }
                    _active = state;
                    Fire(InputActionPhase.Started, control, InputActionPhase.Started);
                    if (m_Enabled && magnitude >= pressPoint)
                    {
                        Fire(InputActionPhase.Performed, control, InputActionPhase.Performed);
                    }
                    break;
                case InputActionPhase.Started:
                    if (magnitude >= pressPoint)
                    {
                        Fire(InputActionPhase.Performed, control, InputActionPhase.Performed);
                    }
                    else if (magnitude <= 0)
                    {
                        Fire(InputActionPhase.Canceled, control, InputActionPhase.Waiting);
                    }
                    break;
                case InputActionPhase.Performed:
                    if (magnitude <= releasePoint)
                    {
                        Fire(InputActionPhase.Canceled, control, InputActionPhase.Waiting);
                    }
                    break;
            }
        }

        private void ProcessHold(BindingState state, InputControl control, float magnitude, float pressPoint, float releasePoint, float duration)
        {
            switch (_phase)
            {
                case InputActionPhase.Waiting:
                    if (magnitude >= pressPoint)
                    {
                        _active = state;
                        Fire(InputActionPhase.Started, control, InputActionPhase.Started);
                        _timeoutDuration = duration;
                        _timeoutAt = _startTime + duration;
                    }
                    break;
                case InputActionPhase.Started:
                    if (magnitude < pressPoint)
                    {
                        Fire(InputActionPhase.Canceled, control, InputActionPhase.Waiting);
                    }
                    break;
                case InputActionPhase.Performed:
                    if (magnitude <= releasePoint)
                    {
                        Fire(InputActionPhase.Canceled, control, InputActionPhase.Waiting);
                    }
                    break;
            }
        }

        private void ProcessTap(BindingState state, InputControl control, float magnitude, float pressPoint, float releasePoint, float duration)
        {
            if (_phase == InputActionPhase.Waiting && magnitude >= pressPoint)
            {
                _active = state;
                Fire(InputActionPhase.Started, control, InputActionPhase.Started);
                _timeoutDuration = duration;
                _timeoutAt = _startTime + duration;
            }
            else if (_phase == InputActionPhase.Started && magnitude <= releasePoint)
            {
                var inTime = InputSystem.CurrentTime - _startTime <= duration;
                Fire(inTime ? InputActionPhase.Performed : InputActionPhase.Canceled, control, InputActionPhase.Waiting);
            }
        }

        private void ProcessPress(BindingState state, InputControl control, float magnitude, float pressPoint, float releasePoint, PressBehavior behavior)
        {
            if (_phase == InputActionPhase.Waiting && magnitude >= pressPoint)
            {
                _active = state;
                Fire(InputActionPhase.Started, control, InputActionPhase.Started);
                if (m_Enabled && behavior != PressBehavior.ReleaseOnly)
                {
                    Fire(InputActionPhase.Performed, control, InputActionPhase.Performed);
                }
                return;
            }
            if ((_phase == InputActionPhase.Started || _phase == InputActionPhase.Performed) && magnitude <= releasePoint)
            {
                if (behavior == PressBehavior.PressOnly)
                {
                    Fire(InputActionPhase.Canceled, control, InputActionPhase.Waiting);
                }
                else
                {
                    Fire(InputActionPhase.Performed, control, InputActionPhase.Waiting);
                }
            }
        }

        // Tracks the press point crossings behind IsPressed / WasPressedThisFrame / WasReleasedThisFrame.
        private void UpdatePressed(BindingState state)
        {
            var magnitude = _states.Count == 0 ? 0 : _states.Max(s => s.Magnitude());
            var pressPoint = PressPoint(_active ?? state);
            var pressed = _pressed ? magnitude > pressPoint * InputSystem.settings.buttonReleaseThreshold : magnitude >= pressPoint;
            if (pressed == _pressed)
            {
                return;
            }
            _pressed = pressed;
            if (pressed)
            {
                _pressedUpdate = InputSystem.s_UpdateCount;
            }
            else
            {
                _releasedUpdate = InputSystem.s_UpdateCount;
            }
        }

        private void Fire(InputActionPhase phase, InputControl control, InputActionPhase after)
        {
            var now = InputSystem.CurrentTime;
            if (phase == InputActionPhase.Started)
            {
                _startTime = now;
            }
            else if (_phase == InputActionPhase.Waiting)
            {
                _startTime = now;
            }
            _time = now;
            _phase = phase;
            _activeControl = control;
            switch (phase)
            {
                case InputActionPhase.Performed:
                    _performedUpdate = InputSystem.s_UpdateCount;
                    break;
                case InputActionPhase.Canceled:
                    _canceledUpdate = InputSystem.s_UpdateCount;
                    _timeoutAt = -1;
                    break;
            }
            var value = _active?.ReadValue() ?? control?.ReadValueAsObject();
            var context = new CallbackContext(this, control, phase, now, _startTime, value, _active?.Magnitude() ?? 0, _active?.interaction);
            var handlers = phase == InputActionPhase.Started ? _started : phase == InputActionPhase.Performed ? _performed : _canceled;
            Invoke(handlers, context);
            m_ActionMap?.RaiseActionTriggered(context);
            InputSystem.NotifyActionChange(this, phase == InputActionPhase.Started
                ? InputActionChange.ActionStarted
                : phase == InputActionPhase.Performed ? InputActionChange.ActionPerformed : InputActionChange.ActionCanceled);
            if (!m_Enabled || _phase != phase)
            {
                return;
            }
            _phase = after;
            if (after == InputActionPhase.Waiting)
            {
                _active = null;
                _activeControl = null;
                _timeoutAt = -1;
            }
        }

        private void ClearProgress()
        {
            _phase = InputActionPhase.Waiting;
            _active = null;
            _activeControl = null;
            _timeoutAt = -1;
            _pressed = false;
            _initialCheckPending = false;
        }

        private float PressPoint(BindingState state)
        {
            switch (state?.interaction)
            {
                case HoldInteraction hold when hold.pressPoint > 0:
                    return hold.pressPoint;
                case TapInteraction tap when tap.pressPoint > 0:
                    return tap.pressPoint;
                case PressInteraction press when press.pressPoint > 0:
                    return press.pressPoint;
            }
            if (state != null && state.parts.Count > 0 && state.composite == null && state.parts[0].control is Controls.ButtonControl button)
            {
                return button.pressPointOrDefault;
            }
            return InputSystem.settings.defaultButtonPressPoint;
        }

        private IInputInteraction InteractionsFor(InputBinding binding)
        {
            var text = binding.effectiveInteractions;
            if (string.IsNullOrEmpty(text))
            {
                text = m_Interactions;
            }
            // A binding gets at most one interaction object here, so any further entries in a list
            // are not run; the Input System runs every interaction listed on a binding.
            return InteractionParser.ParseFirst(text);
        }

        private InputDevice[] EffectiveDevices()
        {
            var devices = m_ActionMap?.m_Devices ?? m_ActionMap?.m_Asset?.m_Devices;
            return devices ?? InputSystem.s_Devices.ToArray();
        }

        private bool PassesMasks(InputBinding binding)
        {
            var mapMask = m_ActionMap?.m_BindingMask;
            if (mapMask.HasValue && !mapMask.Value.Matches(binding))
            {
                return false;
            }
            var assetMask = m_ActionMap?.m_Asset?.m_BindingMask;
            return !assetMask.HasValue || assetMask.Value.Matches(binding);
        }

        private static List<InputControl> FindControls(string path, InputDevice[] devices)
        {
            var result = new List<InputControl>();
            if (string.IsNullOrEmpty(path))
            {
                return result;
            }
            foreach (var device in devices)
            {
                if (!device.added)
                {
                    continue;
                }
                var list = new InputControlList<InputControl>(Unity.Collections.Allocator.Temp);
                InputControlPath.TryFindControls(device, path, 0, ref list);
                foreach (var control in list)
                {
                    if (!result.Contains(control))
                    {
                        result.Add(control);
                    }
                }
            }
            return result;
        }

        private static void Invoke(Action<CallbackContext> handlers, CallbackContext context)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static TValue ConvertValue<TValue>(object value, InputAction action, InputControl control) where TValue : struct
        {
            switch (value)
            {
                case null:
                    return default;
                case TValue typed:
                    return typed;
            }
            if (typeof(TValue) == typeof(float) && value is IConvertible)
            {
                return (TValue)(object)Convert.ToSingle(value);
            }
            if (typeof(TValue) == typeof(double) && value is IConvertible)
            {
                return (TValue)(object)Convert.ToDouble(value);
            }
            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from control '{control}' bound to action '{action}' (value type is '{value.GetType().Name}')");
        }

        // One binding (or composite) resolved to its controls, with the values last seen on them.
        internal sealed class BindingState
        {
            public readonly int bindingIndex;
            public readonly string composite;
            public readonly Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public readonly IInputInteraction interaction;
            public readonly List<Part> parts = new List<Part>();
            public InputControl lastControl;

            public BindingState(int bindingIndex, string composite, IInputInteraction interaction)
            {
                this.bindingIndex = bindingIndex;
                this.interaction = interaction;
                if (composite != null)
                {
                    this.composite = InteractionParser.SplitNameAndParameters(composite, parameters).ToLowerInvariant();
                }
            }

            public void CaptureCurrent()
            {
                foreach (var part in parts)
                {
                    part.last = part.control.ReadValueAsObject();
                }
            }

            public object ReadValue()
            {
                if (composite == null)
                {
                    return parts.Count > 0 ? parts[0].control.ReadValueAsObject() : null;
                }
                switch (composite)
                {
                    case "2dvector":
                    case "dpad":
                    {
                        // With no mode parameter the value is 1, which here means digital parts
                        // and a normalized vector. Mode 0 reads the parts as analog magnitudes,
                        // and any other number gives digital parts without normalizing. The Input
                        // System numbers these modes differently (0 digital normalized, 1 digital,
                        // 2 analog), so a binding that sets mode explicitly gets a different
                        // result here, though the default behaves the same.
                        var mode = parameters.TryGetValue("mode", out var text) && int.TryParse(text, out var m) ? m : 1;
                        var vector = new Vector2(PartValue("right", mode) - PartValue("left", mode), PartValue("up", mode) - PartValue("down", mode));
                        return mode == 1 && vector.sqrMagnitude > 1e-12f ? vector.normalized : vector;
                    }
                    case "1daxis":
                    case "axis":
                        return PartValue("positive", 0) - PartValue("negative", 0);
                    case "onemodifier":
                    case "buttonwithonemodifier":
                        return PartPressed("modifier") ? ValueOf(parts.FirstOrDefault(p => IsPart(p, "binding") || IsPart(p, "button"))) : 0f;
                    case "twomodifiers":
                    case "buttonwithtwomodifiers":
                        return PartPressed("modifier1") && PartPressed("modifier2")
                            ? ValueOf(parts.FirstOrDefault(p => IsPart(p, "binding") || IsPart(p, "button")))
                            : 0f;
                    default:
                        return parts.Count > 0 ? parts.Max(p => p.control.EvaluateMagnitude()) : 0f;
                }
            }

            public float Magnitude()
            {
                if (composite == null)
                {
                    return parts.Count > 0 ? Mathf.Max(parts[0].control.EvaluateMagnitude(), 0) : 0;
                }
                switch (ReadValue())
                {
                    case Vector2 vector:
                        return vector.magnitude;
                    case float number:
                        return Mathf.Abs(number);
                    default:
                        return 0;
                }
            }

            private static bool IsPart(Part part, string name) => string.Equals(part.name, name, StringComparison.OrdinalIgnoreCase);

            private static object ValueOf(Part part)
            {
                if (part == null)
                {
                    return 0f;
                }
                return part.control.ReadValueAsObject();
            }

            private float PartValue(string name, int mode)
            {
                var value = 0f;
                foreach (var part in parts)
                {
                    if (IsPart(part, name))
                    {
                        value = Mathf.Max(value, Mathf.Max(part.control.EvaluateMagnitude(), 0));
                    }
                }
                if (mode == 0)
                {
                    return value;
                }
                return value >= InputSystem.settings.defaultButtonPressPoint ? 1 : 0;
            }

            private bool PartPressed(string name) => PartValue(name, 1) > 0;

            internal sealed class Part
            {
                public readonly string name;
                public readonly int bindingIndex;
                public readonly InputControl control;
                public object last;

                public Part(string name, int bindingIndex, InputControl control)
                {
                    this.name = name;
                    this.bindingIndex = bindingIndex;
                    this.control = control;
                }
            }
        }

        public struct CallbackContext
        {
            private readonly InputAction _action;
            private readonly InputControl _control;
            private readonly InputActionPhase _phase;
            private readonly double _time;
            private readonly double _startTime;
            private readonly object _value;
            private readonly float _magnitude;
            private readonly IInputInteraction _interaction;

            internal CallbackContext(InputAction action, InputControl control, InputActionPhase phase, double time,
                double startTime, object value, float magnitude, IInputInteraction interaction)
            {
                _action = action;
                _control = control;
                _phase = phase;
                _time = time;
                _startTime = startTime;
                _value = value;
                _magnitude = magnitude;
                _interaction = interaction;
            }

            public InputAction action => _action;

            public InputControl control => _control;

            public InputActionPhase phase => _phase;

            public bool started => _phase == InputActionPhase.Started;

            public bool performed => _phase == InputActionPhase.Performed;

            public bool canceled => _phase == InputActionPhase.Canceled;

            public IInputInteraction interaction => _interaction;

            public double time => _time;

            public double startTime => _startTime;

            public double duration => _time - _startTime;

            public Type valueType => _value?.GetType() ?? _control?.valueType;

            public TValue ReadValue<TValue>() where TValue : struct => ConvertValue<TValue>(_value, _action, _control);

            public object ReadValueAsObject() => _value;

            public bool ReadValueAsButton() => _magnitude >= InputSystem.settings.defaultButtonPressPoint;

            public override string ToString()
            {
                return $"{{ action={_action} phase={_phase} time={_time} control={_control} value={_value} interaction={_interaction} duration={duration} }}";
            }
        }
    }
}
