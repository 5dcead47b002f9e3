/*
 * Drives a CanvasGroup's alpha from a 0–1 progression that LateUpdate moves toward 1 or 0 while
 * the behaviour is enabled. Fade and FadeInAndOut set a base state, and CheckStates then applies
 * overrides from registered components. CheckStates keeps the behaviour enabled only while
 * progression still has to move, and updates interaction, the optional Canvas and game object
 * activation. When a target end is reached, PerformImmediate snaps progression, returns to Idle,
 * disables the behaviour and fires pending one-shot callbacks. Activating the game object can take
 * a frame, with child layout groups paused, and deactivating it can be delayed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Values;


using EState = Rentetor.Tools.GUI.CanvasFade.EState;

namespace Rentetor.Tools.GUI
{
    public class CanvasFade : UIBehaviour
    {
        public enum EState
        {
            Idle = 0,
            FadeIn = 1,
            FadeOut = 2,
            FadeInAndOut = 3,
        }

        /// <summary>
        /// Progression per second. For example, a 0.25 s duration gives 4/s, about 0.067 per frame
        /// at 60 fps, so about 15 frames. A zero or negative duration gives MaxValue, so the first
        /// update reaches the clamp and the fade finishes.
        /// </summary>
        private float FadeSpeed => (float) _fadeDuration > 0f ? 1f / (float) _fadeDuration : float.MaxValue;

        private EState State
        {
            get => _state;
            set => _state.SetValue(value);
        }

        private float Progression
        {
            get => _progression;
            // The clamp makes steps that overshoot stop exactly at 0 or 1, the ends that
            // NeedUpdate compares against.
            set => _progression.SetValue(Mathf.Clamp01(value));
        }

        private WaitForRentetorCoroutine PrepareRoutine { get; set; }

        private WaitForRentetorCoroutine HideRoutine { get; set; }

        /// <summary>
        /// True for the whole fade-in, even at progression 0. During a fade-out it stays true only
        /// while progression is still at 1.
        /// </summary>
        public bool Visible => State == EState.FadeIn || Progression >= 1;

        [SerializeField] private EDeltaTime _deltaTime = EDeltaTime.Unscaled;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _blocksRaycasts = true;

        [SerializeField] private CanvasGroup _canvasGroup;

        [SerializeField, Range(0f, 1f)] private float _initialProgression;
        [SerializeField] private bool _interactableOff;
        [SerializeField] private bool _blocksRaycastsOff;
        /// <summary>
        /// Seconds the game object stays active after hiding before it is deactivated. This is used
        /// only when both _disableGameObject and _asyncActivation are set.
        /// </summary>
        [SerializeField] private Values.FloatValueRef _inactivityBeforeDisable = (Values.FloatValueRef) 0f;

        [SerializeField] private Values.FloatValueRef _fadeDuration;
        [SerializeField] private Values.CurveValueRef _fadeCurve;

        [SerializeField] private bool _disableGameObject;
        [SerializeField] private bool _asyncActivation;
        [SerializeField] private Canvas _disableCanvas;

        [SerializeField] private FloatTarget _progress;

        [SerializeField] private List<CanvasFadeComponent> _components;

        /// <summary>
        /// Fade calls write the base values, and components may lay overrides on top in
        /// CheckOverrides. State and Progression read through these fields.
        /// </summary>
        private SOverrideValue<EState> _state = EState.Idle;
        private SOverrideValue<float> _progression = 0;

        private Action _fadeInCallback;
        private Action _fadeOutCallback;

        protected override void Awake()
        {
            base.Awake();

            // Without a CanvasGroup, initialisation is skipped and the panel keeps its scene
            // setup.
            if (_canvasGroup == null)
            {
                Debug.LogError("_canvasGroup is null", this);
                return;
            }

            Progression = Mathf.Clamp01(_initialProgression);
            CheckOverrides();
            // In Idle, Visible decides the start: an initial progression of 1 starts shown, and a
            // lower value such as 0.5 snaps to hidden.
            PerformImmediate();
        }

        private void LateUpdate()
        {
            // Progress is held while the activation coroutine runs, so the fade starts only after
            // the object and its layout groups are live.
            if (!PrepareRoutine.IsNullOrStopped()) return;

            PrepareRoutine = null;
            UpdateState(State);
        }

        private void UpdateState(EState state)
        {
            switch (state)
            {
                case EState.FadeIn:
                case EState.FadeInAndOut:
                    FadeInUpdate();
                    break;
                case EState.FadeOut:
                    FadeOutUpdate();
                    break;
                case EState.Idle:
                default:
                    Idle();
                    break;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            StopRoutines();
        }

        public void FadeIn()
        {
            Fade(true);
        }

        public void FadeOut()
        {
            Fade(false);
        }

        /// <summary>
        /// Only the target changes here. Progress happens in LateUpdate when CheckStates leaves the
        /// behaviour enabled.
        /// </summary>
        public void Fade(bool toggle)
        {
            SetBaseFade(toggle);

            CheckStates();
        }

        public void FadeImmediate(bool toggle)
        {
            SetBaseFade(toggle);
            CheckOverrides();
            PerformImmediate();
        }

        /// <summary>
        /// CheckStates enables interaction only once fully shown. This call overrides that right
        /// away for the new target.
        /// </summary>
        public void FadeSetInteractionImmediate(bool toggle)
        {
            Fade(toggle);
            SetInteractable(toggle);
        }

        public void PerformImmediate()
        {
            var state = State;
            // FadeInAndOut counts as hidden because its cycle ends out of view. Idle keeps
            // whatever Visible currently says.
            var visible = state switch
            {
                EState.FadeIn => true,
                EState.FadeOut or EState.FadeInAndOut => false,
                _ => Visible,
            };
            
            // Callbacks run after progression and state are reset, so a callback that starts a
            // new fade is not overwritten by the Idle reset below.
            Progression = visible.ToInt();

            State = EState.Idle;
            enabled = false;
            ApplyFade();
            SetActive(visible);
            SetInteractable(visible);
            InvokeCallback(state);
        }

        public void FadeOutImmediate()
        {
            FadeOut();
            PerformImmediate();
        }

        /// <summary>
        /// Replaces any pending callbacks. The in-callback fires at full visibility and the
        /// out-callback after the fade back to 0.
        /// </summary>
        public void FadeInAndOut(Action fadeInCallback, Action fadeOutCallback)
        {
            _fadeInCallback = fadeInCallback;
            _fadeOutCallback = fadeOutCallback;

            SetBaseState(EState.FadeInAndOut);
            CheckStates();
        }

        /// <summary>
        /// During a fade-in Visible is already true, so Toggle reverses it into a fade-out.
        /// </summary>
        public void Toggle()
        {
            Fade(!Visible);
        }

        public void RegisterComponent(CanvasFadeComponent component, bool toggle)
        {
            // States are re-checked only when the list reports a change, because added or removed
            // components may override state.
            if (!_components.RegisterElement(component, toggle)) return;

            CheckStates();
        }

        public void SetInteractable(bool toggle)
        {
            if (!this.SafeCanExecute()) return;

            // The on and off serialized flags let a hidden panel still block raycasts, or stay
            // interactable, if configured that way.
            var interactable = toggle ? _interactable : _interactableOff;
            var blockRaycast = toggle ? _blocksRaycasts : _blocksRaycastsOff;
            var dirtyInteraction = _canvasGroup.interactable != interactable;
            var dirtyRayCast = _canvasGroup.blocksRaycasts != blockRaycast;
            // Only properties whose value differs are written, inside the scope returned by
            // UIInteractable.BlockOnCanvasGroupChanged.
            using var _ = UIInteractable.BlockOnCanvasGroupChanged();

            if (dirtyRayCast) _canvasGroup.blocksRaycasts = blockRaycast;
            if (dirtyInteraction) _canvasGroup.interactable = interactable;
        }

        private void SetBaseFade(bool toggle)
        {
            SetBaseState(toggle ? EState.FadeIn : EState.FadeOut);
        }

        private void SetBaseState(EState state)
        {
            _state.SetBase(state);
        }

        private void CheckStates()
        {
            CheckOverrides();

            // FadeInAndOut stays enabled even at progression 1, so FadeInUpdate can fire the
            // in-callback and turn around.
            enabled = State == EState.FadeInAndOut || NeedUpdate();
            ApplyFade();

            // Interaction is granted only when settled at full visibility. The object stays active
            // while fading or while any alpha remains.
            SetInteractable(!enabled && Progression.Approximately(1f));
            SetActive(enabled || !Progression.Approximately(0f));
        }

        private bool CheckOverrides()
        {
            _state.ClearOverride();
            _progression.ClearOverride();

            // Each overriding component may replace state or progression. Overrides are cleared
            // first, so a component that stopped overriding no longer applies.
            foreach (var component in _components)
            {
                if (component is ICanvasFadeOverrideState overrideState)
                    overrideState.TryOverride(this, _progression, ref _state);
            }

            // An override over an Idle base gets a real base target, FadeIn if base progression is
            // above 0 and FadeOut otherwise. When the override goes away, the fade then continues
            // instead of stalling.
            if (_state.IsOverride && _state.BaseValue == EState.Idle)
                _state.SetBase(_progression.BaseValue > 0f ? EState.FadeIn : EState.FadeOut);

            return _state.IsOverride || _progression.IsOverride;
        }

        private void Idle()
        {
            enabled = false;
        }

        private void FadeInUpdate()
        {
            // The delta time follows _deltaTime, which defaults to unscaled, so the fade still
            // runs while game time is paused.
            Progression += FadeSpeed * TimeUtilities.DeltaTime(_deltaTime);

            if (NeedUpdate())
                ApplyFade();
            else if (State != EState.FadeInAndOut)
                PerformImmediate();
            else
            {
                // Fully shown in FadeInAndOut: the in-callback runs, then the state flips to
                // FadeOut and CheckStates keeps the behaviour running for the second half.
                InvokeCallback(ref _fadeInCallback);
                State = EState.FadeOut;
                CheckStates();
            }
        }

        private void FadeOutUpdate()
        {
            Progression -= FadeSpeed * TimeUtilities.DeltaTime(_deltaTime);

            if (NeedUpdate()) ApplyFade();
            else PerformImmediate();
        }

        private void ApplyFade()
        {
            if (!this.SafeCanExecute()) return;

            var currentState = State;
            var value = Progression;

            // The progress target and the components receive the raw progression. Only the
            // CanvasGroup alpha passes through the optional curve.
            _progress.SafeSetValue(value);

            foreach (var component in _components)
                component.ApplyFade(this, currentState, value);

            if (_canvasGroup == null) return;

            // With a curve, alpha is the curve's value at the progression, so an ease curve can
            // give alpha 0.25 at progression 0.5. Without one, alpha equals progression.
            var overrideValue = _fadeCurve.SafeGetOrDefault()?.Evaluate(value) ?? value;

            using var _ = UIInteractable.BlockOnCanvasGroupChanged();

            _canvasGroup.SafeSetAlpha(overrideValue);
        }

        private void SetActive(bool toggle)
        {
            if (!this.SafeCanExecute()) return;

            _disableCanvas.SafeSetEnabled(toggle);

            if (!_disableGameObject) return;

            // Any new call cancels a pending delayed deactivation, so showing again during the
            // inactivity delay keeps the object active.
            HideRoutine.SafeStopIfRunning(true);
            HideRoutine = null;

            var active = _canvasGroup.SafeGetGameobjectActiveSelf();
            if (toggle == active) return;

            if (!_asyncActivation)
            {
                _canvasGroup.SafeSetGameobjectActive(toggle);
            }
            else if (toggle)
            {
                // A second activation request while one is already running is ignored.
                if (PrepareRoutine.IsNullOrStopped())
                    PrepareRoutine = CoroutineHelper.StartCoroutine(AsyncActivation());
            }
            else
            {
                // For example, 2 s keeps the object active for 2 s after the fade-out ends, and
                // only then deactivates it.
                if ((float) _inactivityBeforeDisable > 0f)
                    HideRoutine = CoroutineHelper.StartCoroutine(AsyncDeactivate());
                else
                    _canvasGroup.SafeSetGameobjectActive(false);
            }
        }

        private bool NeedUpdate()
        {
            // Idle never needs an update. The fading states need one until progression reaches
            // their end.
            return State switch
            {
                EState.FadeIn or EState.FadeInAndOut => !Progression.Approximately(1f),
                EState.FadeOut => !Progression.Approximately(0f),
                _ => false
            };
        }

        private void InvokeCallback(EState state)
        {
            switch (state)
            {
                case EState.FadeOut:
                    InvokeCallback(ref _fadeOutCallback);
                    break;
                case EState.FadeIn:
                    InvokeCallback(ref _fadeInCallback);
                    break;
                // A FadeInAndOut snapped by PerformImmediate skips the visible phase, so both
                // callbacks run, in-callback first.
                case EState.FadeInAndOut:
                    InvokeCallback(ref _fadeInCallback);
                    InvokeCallback(ref _fadeOutCallback);
                    break;
            }
        }

        private void InvokeCallback(ref Action callback)
        {
            if (callback == null) return;

            // The field is cleared before the call, so a callback can set a new one without losing
            // it or running twice.
            var temp = callback;
            callback = null;
            temp();
        }

        private void StopRoutines()
        {
            PrepareRoutine.SafeStopIfRunning();
            HideRoutine.SafeStopIfRunning();

            PrepareRoutine = null;
            HideRoutine = null;
        }

        private IEnumerator AsyncDeactivate()
        {
            yield return new RentetorWaitForSeconds((float) _inactivityBeforeDisable);
            _canvasGroup.SafeSetGameobjectActive(false);
            HideRoutine = HideRoutine.TryDispose();
        }

        private IEnumerator AsyncActivation()
        {
            // Child layout groups are disabled before activation and turned back on one frame
            // later. The pooled lists are released when the using blocks end.
            using (var behaviours = PoolableList<Behaviour>.Pool(out var behaviourList))
            using (var layoutGroups = _canvasGroup.PoolComponentsInChildren<LayoutGroup>(false, out var layoutGroupList))
            {
                behaviourList.AddRangeNotNullNoDuplicate(layoutGroupList);

                foreach (var behaviour in behaviourList)
                    behaviour.enabled = false;

                _canvasGroup.SafeSetGameobjectActive(true);
                yield return null;

                foreach (var behaviour in behaviourList)
                    behaviour.enabled = true;
            }

            // Clearing the routine lets LateUpdate resume the fade.
            PrepareRoutine = PrepareRoutine.TryDispose();
        }
    }
}
