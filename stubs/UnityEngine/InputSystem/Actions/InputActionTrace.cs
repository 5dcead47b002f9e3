// Stand-in for UnityEngine.InputSystem.Utilities.InputActionTrace (Unity's Input System package; the
// class lives in UnityEngine.InputSystem.Utilities): records started/performed/canceled events of chosen
// actions, maps, or all actions (through InputSystem.onActionChange).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.InputSystem.Utilities
{
    public sealed class InputActionTrace : IEnumerable<InputActionTrace.ActionEventPtr>, IDisposable
    {
        private readonly List<ActionEventPtr> _events = new List<ActionEventPtr>();
        private readonly List<InputAction> _actions = new List<InputAction>();
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();
        private Action<InputAction.CallbackContext> _onAction;
        private Action<object, InputActionChange> _onActionChange;
        private bool _subscribedToAll;

        public InputActionTrace()
        {
        }

        public InputActionTrace(InputAction action)
        {
            SubscribeTo(action);
        }

        public InputActionTrace(InputActionMap actionMap)
        {
            SubscribeTo(actionMap);
        }

        public int count => _events.Count;

        private Action<InputAction.CallbackContext> OnAction => _onAction ?? (_onAction = RecordAction);

        private Action<object, InputActionChange> OnActionChange => _onActionChange ?? (_onActionChange = RecordActionChange);

        public void SubscribeToAll()
        {
            if (_subscribedToAll)
            {
                return;
            }
            _subscribedToAll = true;
            InputSystem.onActionChange += OnActionChange;
        }

        public void UnsubscribeFromAll()
        {
            if (_subscribedToAll)
            {
                _subscribedToAll = false;
                InputSystem.onActionChange -= OnActionChange;
            }
            foreach (var action in _actions.ToArray())
            {
                UnsubscribeFrom(action);
            }
            foreach (var map in _maps.ToArray())
            {
                UnsubscribeFrom(map);
            }
        }

        public void SubscribeTo(InputAction action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (_actions.Contains(action))
            {
                return;
            }
            _actions.Add(action);
            action.started += OnAction;
            action.performed += OnAction;
            action.canceled += OnAction;
        }

        public void SubscribeTo(InputActionMap actionMap)
        {
            if (actionMap == null)
            {
                throw new ArgumentNullException(nameof(actionMap));
            }
            if (_maps.Contains(actionMap))
            {
                return;
            }
            _maps.Add(actionMap);
            actionMap.actionTriggered += OnAction;
        }

        public void UnsubscribeFrom(InputAction action)
        {
            if (_actions.Remove(action))
            {
                action.started -= OnAction;
                action.performed -= OnAction;
                action.canceled -= OnAction;
            }
        }

        public void UnsubscribeFrom(InputActionMap actionMap)
        {
            if (_maps.Remove(actionMap))
            {
                actionMap.actionTriggered -= OnAction;
            }
        }

        public void RecordAction(InputAction.CallbackContext context)
        {
            _events.Add(new ActionEventPtr(context.action, context.phase, context.control, context.interaction, context.time,
                context.startTime, context.ReadValueAsObject()));
        }

        public void Clear() => _events.Clear();

        public IEnumerator<ActionEventPtr> GetEnumerator() => _events.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            UnsubscribeFromAll();
            Clear();
        }

        public override string ToString()
        {
            if (_events.Count == 0)
            {
                return "[]";
            }
            var builder = new StringBuilder();
            builder.Append('[');
            for (var i = 0; i < _events.Count; i++)
            {
                builder.Append(i == 0 ? "\n  " : ",\n  ").Append(_events[i]);
            }
            return builder.Append("\n]").ToString();
        }

        private void RecordActionChange(object actionOrMap, InputActionChange change)
        {
            if (!(actionOrMap is InputAction action))
            {
                return;
            }
            InputActionPhase phase;
            switch (change)
            {
                case InputActionChange.ActionStarted:
                    phase = InputActionPhase.Started;
                    break;
                case InputActionChange.ActionPerformed:
                    phase = InputActionPhase.Performed;
                    break;
                case InputActionChange.ActionCanceled:
                    phase = InputActionPhase.Canceled;
                    break;
                default:
                    return;
            }
            // Actions also subscribed one by one are already recorded through their callbacks.
            if (_actions.Contains(action) || (action.actionMap != null && _maps.Contains(action.actionMap)))
            {
                return;
            }
            _events.Add(new ActionEventPtr(action, phase, action.activeControl, action.ActiveInteraction, action.EventTime, action.StartTime,
                action.ReadValueAsObject()));
        }

        /// <summary>
        /// Each entry keeps its own copies of the event data, including the value boxed by
        /// ReadValueAsObject when the event is recorded. In Unity's Input System, an entry instead
        /// points into the trace's event buffer and reads its value from the state stored there.
        /// </summary>
        public struct ActionEventPtr
        {
            private readonly object _value;

            internal ActionEventPtr(InputAction action, InputActionPhase phase, InputControl control, IInputInteraction interaction,
                double time, double startTime, object value)
            {
                this.action = action;
                this.phase = phase;
                this.control = control;
                this.interaction = interaction;
                this.time = time;
                this.startTime = startTime;
                _value = value;
            }

            public InputAction action { get; }

            public InputActionPhase phase { get; }

            public InputControl control { get; }

            public IInputInteraction interaction { get; }

            public double time { get; }

            public double startTime { get; }

            public double duration => time - startTime;

            public object ReadValueAsObject() => _value;

            public TValue ReadValue<TValue>() where TValue : struct => InputAction.ConvertValue<TValue>(_value, action, control);

            public override string ToString()
            {
                return $"{{ action={action} phase={phase} time={time} control={control} value={_value ?? "<null>"} interaction={interaction} duration={duration} }}";
            }
        }
    }
}
