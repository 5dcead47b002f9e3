/*
 * Admin window tool that records input action changes into a short rolling log and shows them next
 * to the main input user. The recording state, trace, log queue and capacity are static, so every
 * instance shares one recording. The toggle action and the window's checkbox both go through
 * SetRecording, which copies the capacity before flipping Recording. The Recording setter
 * subscribes to the input system's action-change event. Its handler formats each change, trims the
 * queue and clears the cached text, and DrawTool then rebuilds that text once and resizes the
 * window from it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Rentetor.Tools;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.IMGUI;
using Values;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    [AddComponentMenu("Rentetor/Inputs/InputActionTraceRecorder")]
    public class InputActionTraceRecorder : BaseAdminInterface
    {
        /// <summary>
        /// x and y are the minimum width and height, and z and w the maximum, used to size the
        /// window.
        /// </summary>
        [SerializeField]
        private Vector4ValueRef _size = new(new(128, 50, 1024, 256));
        [SerializeField]
        private IntValueRef _logCapacity;
        [SerializeField]
        protected InputActionValueRef _toggleActionRecord;
        /// <summary>
        /// Static, so a recording started by one instance is seen and drawn by all of them.
        /// </summary>
        private static InputActionTrace? _inputTrace = null;
        /// <summary>
        /// Cached joined log text; null means it must be rebuilt on the next draw.
        /// </summary>
        private static GUIContent? _computedLogs = null;
        private static Queue<string>? _logs = null;
        private static int _capacity = 5;
        private static bool _recording = false;
        private Action<InputAction>? _onToggleRecordCallback;
        public static bool Recording
        {
            get => _recording;
            set
            {
                // Setting the same state again is ignored, so the event subscription is not added
                // twice.
                if (_recording == value)
                {
                    return;
                }
                _recording = value;
                if (value)
                {
                    // The trace is created only when first needed and is kept between recordings.
                    _inputTrace ??= new();
                    _inputTrace.SubscribeToAll();
                    InputSystem.onActionChange += InputSystem_onActionChange;
                }
                else
                {
                    InputSystem.onActionChange -= InputSystem_onActionChange;
                    _inputTrace!.UnsubscribeFromAll();
                }
            }
        }
        /// <summary>
        /// Cached so that the same delegate instance is passed when registering and when
        /// unregistering the perform callback.
        /// </summary>
        private Action<InputAction> OnToggleRecordCallback => this._onToggleRecordCallback ??= this.OnToggleRecord;
        /// <summary>
        /// Returns the trace's own text rather than the queued log lines, or null while no trace
        /// exists.
        /// </summary>
        public static string? GetLogs() => _inputTrace?.ToString();
        protected override void Register(bool toggle)
        {
            base.Register(toggle);
            this._toggleActionRecord.SafeRegisterPerform(this.OnToggleRecordCallback, toggle);
        }
        private void OnDestroy()
        {
            // Because the trace is static, this clears it for every instance.
            _inputTrace?.Dispose();
            _inputTrace = null;
        }
        private void OnToggleRecord(InputAction action)
        {
            if (!this.CanActivate)
            {
                return;
            }
            this.SetRecording(!Recording);
        }
        private void SetRecording(bool recording)
        {
            // Capacity is read from the serialized value at each toggle, so later edits take
            // effect on the next toggle.
            _capacity = this._logCapacity;
            Recording = recording;
        }
        private static void InputSystem_onActionChange(object actionOrMapOrAsset, InputActionChange change)
        {
            using PoolableStringBuilder _ = PoolableStringBuilder.Pool(out StringBuilder builder);
            // Each entry starts with the frame number and the change kind, for example
            // [120]ActionPerformed.
            builder.Append('[').Append(Time.frameCount).Append(']').Append(change);
            // Only started, performed and canceled events with an active control show the action
            // and control; other changes show the name of the action, map or asset.
            if (change is InputActionChange.ActionStarted or InputActionChange.ActionPerformed or InputActionChange.ActionCanceled
                && actionOrMapOrAsset is InputAction action && action.activeControl is InputControl control)
            {
                builder.Append('\"').Append(action.name).Append(':').Append(control).Append('\"');
            }
            else
            {
                builder.Append('\"').Append(actionOrMapOrAsset.GetName()).Append('\"');
            }
            string log = builder.ToString();
            Queue<string> q = _logs ??= new();
            q.Enqueue(log);
            while (q.Count > _capacity && q.TryDequeue(out var _)) ;
            Debug.Log("[InputActionTrace]" + log);
            // Clears the cached text so that DrawTool rebuilds it.
            _computedLogs = null;
        }
        protected override void DrawTool(int windowID)
        {
            GUILayout.Label(LogUser());
            string label = Recording
                ? "Recording..."
                : "Start Recording";
            string separator = " ";
            string toggleActionDisplay = this._toggleActionRecord.SafeGetOrDefault()?.GetBindingDisplayString();
            // The toggle text shows the recording state followed by the binding of the record
            // action.
            if (IMGUIUtility.Toggle(label + separator + toggleActionDisplay, Recording, out bool recording))
            {
                this.SetRecording(recording);
            }
            Vector4 toolSize = this._size;
            // With no logs the window shrinks to its minimum size and nothing more is drawn.
            if (_logs.IsNullOrEmpty())
            {
                this.WindowRect = this.WindowRect.SetSize(new Vector2(toolSize.x, toolSize.y));
                return;
            }
            if (_computedLogs is null)
            {
                using (PoolableStringBuilder.Pool(out StringBuilder builder))
                using (PoolableExtensions.Pool(_logs, out List<string> logsStored))
                {
                    foreach (string log in _logs)
                    {
                        builder.AppendLine(log);
                    }
                    _computedLogs = new(builder.ToString());
                    Vector2 size = GUI.skin.label.CalcSize(_computedLogs);
                    // Width gets 64 extra and height gets the minimum height extra, each clamped
                    // to the limits; with the defaults, a 300x120 text gives a 364x170 window.
                    size.x = Mathf.Clamp(size.x + 64, toolSize.x, toolSize.z);
                    size.y = Mathf.Clamp(size.y + toolSize.y, toolSize.y, toolSize.w);
                    this.WindowRect = this.WindowRect.SetSize(size);
                }
            }
            GUILayout.Label(_computedLogs);
        }
        private static string LogUser()
        {
            InputSystemUtilities.TryGetMainInputUser(out InputUser mainUser);
            if (!mainUser.valid)
            {
                // An invalid user is shown with only its id.
                return $"User[Invalid](id: {mainUser.id})";
            }
            using PoolableStringBuilder _ = PoolableStringBuilder.Pool(out StringBuilder builder);
            builder.Append("User[").Append(mainUser.index).Append("](id:")
                .Append(mainUser.id).Append("devices[").Append(mainUser.pairedDevices.Count).Append("]) |");
            // Each paired device is wrapped in bars, giving for two devices "devices[2]) |A| |B|".
            builder.AppendJoin("| |", mainUser.pairedDevices).Append('|');
            return builder.ToString();
        }
    }
}
