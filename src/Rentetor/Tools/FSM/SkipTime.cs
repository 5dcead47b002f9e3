using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.Extensions;
using Values;
using Rentetor.Tools.Inputs;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
[CreateAssetMenu(fileName = "SkipTime", menuName = "Rentetor/FSM/SkipTime")]
public class SkipTime : RentetorScriptableObject
{
    [SerializeField] private InputActionValueRef _skipInput;
    [SerializeField] private BoolValueRef _toggleMode = new (true);
    [SerializeField] private FloatValueRef _toggleTapDuration = new (-1);
    [SerializeField] private BoolValueRef _skipOnHold = new (true);
    [SerializeField] private BoolValueRef _instant;
    [SerializeField] private FloatValueRef _skipTimeScale;
    [SerializeField] private BoolValueRef _save = new (true);
    [SerializeField] private BoolValueRef _once = new (true);
    private bool SavedMode { get; set; }
    public bool IsInFastMode { get; private set; }

    private System.Action<bool> _onRun;
    private System.Action _onModeChanged;

    private IEnumerator _routine;
    private WaitForRentetorCoroutine _coroutine;

    /// <summary>
    /// Removing first keeps a callback from being added twice when registered again.
    /// </summary>
    public void Register(System.Action<bool> onRun, System.Action onModeChanged, bool toggle)
    {
        _onRun -= onRun;
        _onModeChanged -= onModeChanged;
        
        if (toggle)
        {
            _onRun += onRun;
            _onModeChanged += onModeChanged;
        }
    }

    /// <summary>
    /// Listens for input while the wrapped routine runs, and the saved mode can restart in fast
    /// mode.
    /// </summary>
    public IEnumerator Run(IEnumerator routine)
    {
        _routine = routine;

        Register(true);
        
        _onRun?.Invoke(true);

        // Starts fast only when the last saved mode was fast and saving is enabled.
        float startTimeScale = (SavedMode && _save) ? 1 : 0;

        SetSkip(startTimeScale, true);

        yield return routine;

        Register(false);

        // At the end, time goes back to normal without changing the saved mode.
        SetSkip(0, false);

        _onRun?.Invoke(false);
    }

    /// <summary>
    /// Forces fast mode for this routine without listening for input or changing the saved mode.
    /// </summary>
    public IEnumerator Skip(IEnumerator routine)
    {
        _routine = routine;

        SetSkip(1, false);

        yield return routine;

        SetSkip(0, false);

        _routine = null;
    }
    
    public void NormalMode()
    {
        SetSkip(0, true);
    }
    
    public void FastMode()
    {
        SetSkip(1, true);
    }

    // ------------------------------------------------------------------------------------
    private void Register(bool toggle)
    {
        // With no input action there is nothing to enable or subscribe.
        var inputAction = _skipInput.SafeGetOrDefault();
        if (inputAction is null)
        {
            return;
        }
        
        // The action is enabled or disabled here only when it manages its own enabled state.
        if (_skipInput.SelfEnable)
        {
            _skipInput.SafeSetEnabled(toggle);
        }

        if (toggle)
        {
            inputAction.canceled += OnSkipCanceled;
            inputAction.performed += OnSkipPerformed;
            return;
        }

        // Removed in the same way it was added, so toggling twice leaves one subscription.
        inputAction.performed -= OnSkipPerformed;
        inputAction.canceled -= OnSkipCanceled;
    }
    
	// ------------------------------------------------------------------------------------
    private void OnSkipPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        // Holding the input speeds up only when skip on hold is enabled.
        if (_skipOnHold == false)
        {
            return;
        }

        if (!context.action.SafeIsControlValid(context.control))
        {
            return;
        }
        
        // The pressed amount, from 0 to 1, sets how much faster the game runs.
        SetSkip(context.ReadValue<float>(), false);
    }
    
	// ------------------------------------------------------------------------------------
    private void OnSkipCanceled(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        // Without toggle mode, letting go ends a hold skip and nothing else happens.
        if (_toggleMode == false)
        {
            
            if (_skipOnHold == true)
            {
                SetSkip(0, false);
            }

            return;
        }
        
        if (!context.action.SafeIsControlValid(context.control))
        {
            return;
        }

        // The default of -1 is below any hold duration, so every release counts as a long hold.
        var holdDuration = _toggleTapDuration.SafeGetOrDefault(-1);
        // A press longer than the tap duration counts as a hold, so letting go goes back to normal
        // and saves that mode.
        if (holdDuration < context.duration)
        {
            SetSkip(0, true);
            return;
        }
        
        ToggleSkip();
    }

    // ------------------------------------------------------------------------------------
    private void ToggleSkip()
    {
        // The mode before the toggle is kept so the once rule applies only when moving into fast
        // mode.
        bool isBoosted = SavedMode;
        // Flips against the saved mode, not the current one, so a hold between taps does not
        // change the result.
        SetSkip((SavedMode ? 0 : 1), true);

        if (!isBoosted)
        {
            var once = _once.SafeGetOrDefault();
            // With once on, input stops after the first switch into fast mode.
            if (once)
            {
                Register(false);
            }
        }
    }

    // ------------------------------------------------------------------------------------
    private void SetSkip(float value, bool saveMode)
    {
        // Any positive value counts as fast mode, even a partial press.
        IsInFastMode = (value > 0);

        if (saveMode)
        {
	        SavedMode = IsInFastMode;
        }
        
        _onModeChanged?.Invoke();

        // Zero or negative values bring back normal time scale.
        if (value <= 0)
        {
            Time.timeScale = 1;
            _coroutine.SafeStopIfRunning();
            return;
        }

        bool instant = _instant.SafeGetOrDefault();

        if (instant)
        {
            // Instant mode sets the full skip scale and fast-forwards the routine every four
            // frames, replacing any fast-forward already running.
            Time.timeScale = _skipTimeScale;
            
            _coroutine.SafeStopIfRunning();
            _coroutine = CoroutineHelper.StartCoroutine(_routine.ForeachTime(Tick.FrameDuration * 4, true));

            return;
        }
        
        // Partial input blends the speed: with a skip scale of 4 and a value of 0.5 the time scale
        // is 2.5.
        Time.timeScale = Mathf.Lerp(1, _skipTimeScale, value);
    }
}
