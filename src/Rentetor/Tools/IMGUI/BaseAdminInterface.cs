/*
 * Base for IMGUI debug windows. Each enabled instance joins a shared static list that the task bar
 * reads. Its trigger input action toggles the window only while ActiveDebug is on and the subclass
 * allows activation. While active, OnGUI applies an optional skin, scales the GUI from a reference
 * resolution to the screen and draws a draggable, scrollable window. The window body is the
 * subclass's DrawTool, replaced by a notice while a routine started through Run is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Inputs;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.IMGUI
{
    public abstract class BaseAdminInterface : MonoBehaviour
    {
        /// <summary>
        /// Global switch read by CanActivate, so clearing it stops trigger inputs from opening
        /// windows, though Toggle still works.
        /// </summary>
        public static bool ActiveDebug { get; set; } = true;

#region IMGUI
        /// <summary>
        /// Shared counter for IMGUI window ids, starting at 100. Each instance takes the next id
        /// when it is constructed.
        /// </summary>
        static int s_nextID = 100;
        [SerializeField] private Rect _windowRect = new Rect(20, 20, 120, 50);
        [SerializeField] private Vector2 _screenSizeReference = new Vector2(1280, 720);
        [SerializeField] private GUISkin _newSkin;
        [SerializeField] protected string _windowName = "Admin Interface";
        private bool _active;
        [SerializeField] protected InputActionValueRef _triggerAction;
        private Vector2 _scrollPosition;
        private bool _busy;
        private readonly int _windowId = GetWindowId();

        private System.Action<InputAction> _onPerformCallback;

        private System.Action<InputAction> OnPerformCallback =>
            _onPerformCallback ??= OnPerform;

        /// <summary>
        /// Created on first use. OnEnable adds an interface to the list and OnDisable removes it,
        /// so it holds exactly the enabled interfaces.
        /// </summary>
        private static List<BaseAdminInterface> _allActiveAdminInterface;

        public static List<BaseAdminInterface> AllActiveAdminInterface =>
            _allActiveAdminInterface ??= new(10);

        /// <summary>
        /// Lazily filters the shared list, so it reflects the current state each time it is
        /// enumerated.
        /// </summary>
        public static IEnumerable<BaseAdminInterface> ActiveableAdminInterfaces
        {
            get
            {
                foreach (var adminInterface in AllActiveAdminInterface)
                {
                    if (adminInterface.CanBeActivated)
                        yield return adminInterface;
                }
            }
        }

        public string WindowName => _windowName;

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            AllActiveAdminInterface.Add(this);
            Register(true);
        }

        protected virtual void OnDisable()
        {
            Register(false);
            AllActiveAdminInterface.Remove(this);
        }

        protected virtual void Update()
        {
        }

        public Rect WindowRect
        {
            get => _windowRect;
            set => _windowRect = value;
        }

        public Vector2 ScreenSizeReference
        {
            get => _screenSizeReference;
            set => _screenSizeReference = value;
        }

        public virtual bool Active
        {
            get => _active;
            set
            {
                // The early return makes OnWindowEnabled and OnWindowDisabled run only on a real
                // change, never twice in a row.
                if (_active == value)
                    return;

                _active = value;

                if (_active)
                    OnWindowEnabled();
                else
                    OnWindowDisabled();
            }
        }

        public virtual void Toggle()
        {
            Active = !Active;
        }

        public virtual bool CanBeActivated => true;

        public override string ToString()
        {
            return WindowName;
        }

        private void OnGUI()
        {
            if (!Active)
                return;

            // The previous skin is put back at the end so the custom skin does not leak into other
            // OnGUI code.
            var storeSkin = UnityEngine.GUI.skin;
            if (_newSkin != null)
                UnityEngine.GUI.skin = _newSkin;
            BeforeOnGUI();

            // Window coordinates are in reference-resolution space. For example, at 1920x1080 with
            // the default 1280x720 reference, both ratios are 1.5, so a rect at (20,20) is drawn
            // at (30,30).
            var ratioX = Screen.width / _screenSizeReference.x;
            var ratioY = Screen.height / _screenSizeReference.y;
            GUIUtility.ScaleAroundPivot(new Vector2(ratioX, ratioY), Vector2.zero);
            _windowRect = UnityEngine.GUI.Window(_windowId, _windowRect, Draw, _windowName);
            AfterOnGUI();
            UnityEngine.GUI.skin = storeSkin;
        }
        
        protected virtual bool CanActivate => ActiveDebug;

        protected virtual void Register(bool toggle)
        {
            _triggerAction.SafeRegisterPerform(OnPerformCallback, toggle);
        }

        /// <summary>
        /// Input path: it needs both the global debug check and CanBeActivated. A direct Toggle
        /// call, as the task bar makes, skips CanActivate.
        /// </summary>
        private void OnPerform(InputAction action)
        {
            if (!CanActivate || !CanBeActivated)
                return;

            this.Toggle();
        }

        internal static int GetWindowId() => s_nextID++;

        void Draw(int windowID)
        {
            _scrollPosition =
                GUILayout.BeginScrollView(_scrollPosition,
                    GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));

            // While a Run routine is going, the tool UI is hidden so a second action cannot be
            // started from it.
            if (_busy)
                GUILayout.Label("Action in progress!");
            else
                DrawTool(windowID);

            GUILayout.EndScrollView();

            // Make the window be draggable by the top title bar.
            UnityEngine.GUI.DragWindow(new Rect(0, 0, 10000, 20));
        }

        protected virtual void BeforeOnGUI()
        {
        }

        protected virtual void AfterOnGUI()
        {
        }

        protected virtual void OnWindowEnabled()
        {
        }

        protected virtual void OnWindowDisabled()
        {
        }

        protected virtual void Run(IEnumerator routine)
        {
            CoroutineHelper.StartCoroutine(Wrap(routine));
        }

        /// <summary>
        /// Keeps _busy true from the start of the wrapped routine until the nested routine has
        /// finished.
        /// </summary>
        IEnumerator Wrap(IEnumerator routine)
        {
            _busy = true;
            yield return routine;
            _busy = false;
        }

        protected abstract void DrawTool(int windowID);
#endregion
    }
}
