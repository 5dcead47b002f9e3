/*
 * Drives the hardware cursor's texture and visibility. The most recently enabled instance becomes
 * the static Instance that the Safe* helpers forward to. Click inputs start a click animation that
 * holds its first frame while the action stays pressed, and StartHover plays the hover frames
 * once. State and the single _anim coroutine handle are shared by click and hover, so only one
 * animation runs at a time, and each finished or cancelled animation returns to the idle texture.
 * Visibility follows the _showCursor bool getter.
 */
using Rentetor.Attributes;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.ValueTarget;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{

    public class CursorView : MonoBehaviour
    {
        /// <summary>
        /// Assigned in OnEnable, so static calls reach whichever instance was enabled last.
        /// </summary>
        private static CursorView Instance { get; set; }

        [SerializeField]
        private List<InputActionValueRef> _clickInputs;
        [SerializeField]
        private BoolTargetGetter _showCursor;

        [SerializeField]
        private Texture2D _idle;
        [SerializeField]
        private List<Texture2D> _click;
        [SerializeField]
        private List<Texture2D> _hover;
        [SerializeField]
        private Vector2 _hotspot;
        [SerializeField]
        private CursorMode _cursorMode;

        private WaitForRentetorCoroutine _anim;
        private EState State { get; set; }
        private System.Action<InputAction> _onClickAction;
        /// <summary>
        /// Cached so the same delegate instance is passed when subscribing and unsubscribing; a
        /// fresh method-group delegate each time would not match on removal.
        /// </summary>
        private System.Action<InputAction> OnClickAction => _onClickAction ?? (_onClickAction = OnClick);
        private System.Action<bool> _onShowCursorChangeCallback;
        private System.Action<bool> OnShowCursorChangeCallback => _onShowCursorChangeCallback ?? (_onShowCursorChangeCallback = OnShowCursorChange);

        private void OnEnable()
        {
            Register(true);

            Instance = this;
            SetIdle();

            // Applies the current visibility right away, with false as the default value.
            OnShowCursorChange(_showCursor.SafeGetValue(false));
        }

        private void OnDisable()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            // The same toggle drives subscription and unsubscription for the visibility getter and
            // every click input.
            _showCursor.SafeRegister(this, OnShowCursorChangeCallback, toggle);

            foreach (InputActionValueRef inputActionValueRef in _clickInputs)
            {
                inputActionValueRef.SafeRegisterPerform(OnClickAction, toggle);
            }
        }

        public static void SafeStartHover()
        {
            if (Instance.IsNotNull())
                Instance.StartHover();
        }

        /// <summary>
        /// With no instance this returns null; yielding null from a coroutine only waits one frame.
        /// </summary>
        public static IEnumerator SafeWaitHoverEnd()
        {
            if (Instance.IsNotNull())
                return Instance.WaitHoverEnd();

            return null;
        }

        public static IEnumerator SafeHover()
        {
            if (Instance.IsNotNull())
                return Instance.Hover();

            return null;
        }

        public static void SafeCancelHover()
        {
            if (Instance.IsNotNull())
                Instance.CancelHover();
        }

        public void StartHover()
        {
            // A hover already running is not restarted.
            if (State == EState.Hover) return;
            Debug.Log($"CursorView start hover feedback ");

            // Any running click or hover animation is stopped before the hover animation replaces
            // it.
            _anim.SafeStopIfRunning();
            _anim = CoroutineHelper.StartCoroutine(Hover());
        }

        public IEnumerator WaitHoverEnd()
        {
            // Returns the running coroutine handle so a caller can yield on it until the hover
            // finishes; outside hover there is nothing to wait for.
            if (State == EState.Hover)
                return _anim;

            return null;
        }

        public IEnumerator Hover()
        {
            State = EState.Hover;

            // Played with no action, so the hold-while-pressed wait in Play is skipped.
            yield return Play(_hover);
            SetIdle();
        }

        public void CancelHover()
        {
            if (State == EState.Hover)
            {
                _anim.SafeStopIfRunning();

                SetIdle();
            }
        }

        private void OnClick(InputAction action)
        {
            // Clicks are ignored while any animation, hover included, is still running.
            if (!_anim.IsNullOrStopped()) return;

            bool pressed = action.triggered;

            // A triggered action maps to Click and anything else to Idle; a repeat of the current
            // state changes nothing.
            EState newState = pressed ? EState.Click : EState.Idle;
            if (newState == State) return;

            _anim.SafeStopIfRunning();
            State = newState;

            if (pressed)
                _anim = CoroutineHelper.StartCoroutine(Play(_click, action));
            else
                SetIdle();
        }

        private IEnumerator Play(List<Texture2D> anim)
        {
            return Play(anim, null);
        }
        /// <summary>
        /// Shows frame 0, waits a frame, holds while the action stays pressed, then shows each
        /// later frame for one frame before going idle. With 3 textures and the button held 10
        /// frames, frame 0 stays up for about 11 frames, then frames 1 and 2 follow.
        /// </summary>
        private IEnumerator Play(List<Texture2D> anim, InputAction action)
        {
            Set(anim.SafeGet(0));
            yield return Tick.WaitForFrames(1);

            while (action != null && action.IsPressed())
            {
                yield return null;
            }

            for (int i = 1; i < anim.Count; i++)
            {
                Set(anim[i]);
                yield return Tick.WaitForFrames(1);
            }

            SetIdle();
        }

        private void SetIdle()
        {
            State = EState.Idle;
            Set(_idle);
        }

        private void Set(Texture2D texture)
        {
            // Unity reverts to the system cursor when the texture is null.
            Cursor.SetCursor(texture, _hotspot, _cursorMode);
        }

        private void OnShowCursorChange(bool show)
        {
            Cursor.visible = show;
        }

        private enum EState
        {
            Idle = 0,
            Click = 1,
            Hover = 2,
        }
    }
}
