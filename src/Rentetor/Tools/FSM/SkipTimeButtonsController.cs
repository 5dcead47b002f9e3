/*
 * Shows and drives the skip-time speed buttons. On Awake it subscribes to the SkipTime's run and
 * mode-changed callbacks and to both buttons' clicks, and OnDestroy removes the same delegates
 * through the same Register method. When SkipTime reports its running flag, the flag is passed to
 * the canvas fade, and on true the buttons and the speed label are refreshed; a mode-changed
 * callback refreshes them as well. Clicking a button only asks SkipTime to switch to normal or
 * fast mode.
 */
using System;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Localization;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// control buttons and option to request skip time
    /// </summary>
    public class SkipTimeButtonsController : MonoBehaviour
    {
        [SerializeField] private SkipTime _skipTime = default;
        [SerializeField] private CanvasFade _canvasFade = default;
        [SerializeField] private LButton _normalMode = default;
        [SerializeField] private LButton _fastMode = default;

        [Header("Text feedbacks")]
        [SerializeField] private LocalizedStringHandler _normalSpeedText = default;
        [SerializeField] private LocalizedStringHandler _fastSpeedText = default;

        [SerializeField] private LocalizeStringValueTarget _localizedTextTarget = default;
        /// <summary>
        /// Each delegate is created on first read and cached, so subscribing and unsubscribing pass
        /// the same instance.
        /// </summary>
        Action<bool> OnRunAction => _onRunAction ??= OnRun;
        Action OnModeChangedAction => _onModeChangedAction ??= SetUpCurrentMode;
        Action OnSelectNormalAction => _onSelectNormal ??= OnSelectNormal;
        Action OnSelectFastAction => _onSelectFast ??= OnSelectFast;

        Action<bool> _onRunAction = default;
        Action _onModeChangedAction = default;
        Action _onSelectNormal = default;
        Action _onSelectFast = default;

        private void Awake()
        {
            Register(true);
        }

        private void OnDestroy()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            _skipTime.Register(OnRunAction, OnModeChangedAction, toggle);
            _normalMode.Listen(OnSelectNormalAction, toggle);
            _fastMode.Listen(OnSelectFastAction, toggle);
        }
        private void OnRun(bool toggle)
        {
            _canvasFade.Fade(toggle);

            if (toggle)
            {
                SetUpCurrentMode();
            }
        }

        private void SetUpCurrentMode()
        {
            // Only the button for the mode not in use is interactable: in fast mode the normal
            // button is enabled and the fast one disabled, and the reverse in normal mode.
            _normalMode.SafeSetInteractable(_skipTime.IsInFastMode);
            _fastMode.SafeSetInteractable(!_skipTime.IsInFastMode);

            // The label shows the fast-speed text in fast mode and the normal-speed text
            // otherwise.
            var text = _skipTime.IsInFastMode ? _fastSpeedText : _normalSpeedText;
            _localizedTextTarget.SetValue( text);
        }

        private void OnSelectNormal()
        {
            _skipTime.NormalMode();
        }
        private void OnSelectFast()
        {
            _skipTime.FastMode();
        }
    }
}
