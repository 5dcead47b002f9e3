/*
 * Counts real time since the state activated, publishing elapsed and remaining seconds, and
 * requests the next state once the duration has passed.
 */
using Rentetor.Tools.ValueTarget;
using UnityEngine;
namespace Rentetor.Tools.FSM
{
    public class TimerStateController : StateController
    {
        [SerializeField] private Values.FloatValueRef _duration = default;
        [SerializeField] private ValueTarget.FloatTarget _timer;
        [SerializeField] private ValueTarget.FloatTarget _timeRemaining;

        private float _activateTime;

        protected override void Activate()
        {
            // Real time is used, so Time.timeScale changes such as skip-time fast mode do not
            // speed up the timer.
            _activateTime = Time.realtimeSinceStartup;
        }

        protected override void UpdateController()
        {
            base.UpdateController();
            var timer = Time.realtimeSinceStartup - _activateTime;
            var remaining = _duration - timer;

            // With duration 5 and activation at 10 s, at 15.2 s remaining is -0.2 and the next
            // state is requested; if the request fails, the negative values are still published
            // and the request is retried next frame.
            if (remaining < 0 && TryRequestNextState())
                return;
            _timer.SafeSetValue(timer);
            _timeRemaining.SafeSetValue(remaining);
        }

        protected override void Deactivate()
        {
        }

        protected override void CleanUp()
        {
        }
    }
}
