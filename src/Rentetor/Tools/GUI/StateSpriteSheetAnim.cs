/*
 * Shows a sprite-sheet animation while its state is on, optionally after an enter transition. On
 * state on with no transition, it subscribes to the sheet getter and shows the current sheet at
 * once. With a transition, it clears the target, runs the transition in a coroutine, and then
 * subscribes and shows the sheet. On state off, the sheet is cleared at once unless a transition
 * is still inside its interruption delay; in that case a coroutine polls until the delay passes.
 * Turning the state back on while that poll runs cancels the poll and leaves the running
 * transition alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.FSM;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using Values;
namespace Rentetor.Tools.GUI
{
    [AddComponentMenu("Rentetor/GUI/" + "StateComponent/" + "StateSpriteSheetAnim")]
    internal class StateSpriteSheetAnim : StateComponent
    {
        [SerializeField] private TransitionView _stateEnterAnimation = null;
        [SerializeField] private BoolValueRef _interruptEnter;
        /// <summary>
        /// A negative delay puts the interrupt time before the enter time, so with the default of
        /// -1 turning off cuts a running transition short at once.
        /// </summary>
        [SerializeField] private FloatValueRef _interruptionDelay = new FloatValueRef(-1);
        [SerializeField] private SpriteSheetTargetGetter  _stateAnimation = null;
        [SerializeField] private SpriteSheetTarget _target;
        /// <summary>
        /// Start time of the current enter transition; the interruption delay is measured from it.
        /// </summary>
        private float _enterTime;
        private WaitForRentetorCoroutine _enterRoutine;
        private WaitForRentetorCoroutine _interruptionRoutine;

        private Action<List<Sprite>> _onGetterChangeChangeCallback;
        private Action<List<Sprite>> OnGetterChangeChangeCallback => _onGetterChangeChangeCallback ?? (_onGetterChangeChangeCallback = OnGetterChangeChange);

        protected override void StateInit()
        {
            _enterTime = 0F;
            _enterRoutine = null;
            _interruptionRoutine = null;
        }

        protected override void StateOn()
        {
            // A pending off is cancelled here, and the transition that is still running will
            // subscribe and show the sheet when it ends.
            if (!CoroutineHelper.IsNullOrStopped(_interruptionRoutine))
            {
                CoroutineHelper.SafeStopIfRunning(_interruptionRoutine);
                RegisterGetter(false);
                return;
            }

            // With no transition, the sheet shows immediately and any leftover enter coroutine is
            // stopped.
            if (_stateEnterAnimation.IsNull())
            {
                _enterTime = Time.time;
                CoroutineHelper.SafeStopIfRunning(_enterRoutine);
                
                RegisterGetter(true);
                _target.SafeSetValue(_stateAnimation.SafeGetValue()); 
                return;
            }

            // With a transition, the target stays empty until the transition ends.
            RegisterGetter(false);
            _target.SafeSetValue(null); 
            
            // An enter coroutine that is already running is not restarted, so its start time and
            // progress are kept.
            if (!CoroutineHelper.IsNullOrStopped(_enterRoutine))
            {
                return;
            }
            _enterTime = Time.time;
            _enterRoutine = CoroutineHelper.StartCoroutine(EnterRoutine());
        }
         
        protected override void StateOff()
        {
            // TryInterrupt unsubscribes from the getter in every case, including when it returns
            // false.
            if (TryInterrupt(out _))
            {
                _target.SafeSetValue(null);
                return;
            }

            _interruptionRoutine = CoroutineHelper.StartCoroutine(WaitInterrupt());
        }

        /// <summary>
        /// Returns true when no enter is running, or when the delay since the enter began has
        /// passed, in which case it also stops the enter. Example: an enter at 2.0 s with a 0.5 s
        /// delay; an off at 2.3 s returns false and waiting goes on, and on any frame after 2.5 s
        /// the enter is stopped and true is returned.
        /// </summary>
        private bool TryInterrupt(out float interruptTime)
        {
            RegisterGetter(false);
            interruptTime = 0F;
            
            if (CoroutineHelper.IsNullOrStopped(_enterRoutine))
            {
                return true;
            }
            float delay = _interruptionDelay;
            interruptTime = _enterTime + delay;
            if (Time.time > interruptTime)
            {
                CoroutineHelper.SafeStopIfRunning(_enterRoutine);
                _enterRoutine = null;
                return true;
            }

            return false;
        }
        
        private IEnumerator EnterRoutine()
        {
            yield return _stateEnterAnimation?.Run();
            // Subscription starts only after the transition ends, so sheet changes made during it
            // are not shown.
            RegisterGetter(true);
            _target.SafeSetValue(_stateAnimation.SafeGetValue());   
        }

        private IEnumerator WaitInterrupt()
        {
            while (!TryInterrupt(out _))
            {
                yield return null;
            }
            // An enter routine that ended by itself meanwhile has shown the sheet.
            _target.SafeSetValue(null);
        }
        
        private void RegisterGetter(bool toggle)
        {
            _stateAnimation.SafeRegister(this , OnGetterChangeChangeCallback, toggle);
        }

        private void OnGetterChangeChange(List<Sprite> spriteSheet)
        {
            _target.SafeSetValue(spriteSheet);
        }
    }
}
