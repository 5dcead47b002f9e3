/*
 * Plays an animation curve over a duration, writing the curve's value to a float target once per
 * frame, and a zero duration skips the run. The curve is always sampled on a normalized 0 to 1
 * time axis, whatever the duration. The run finishes by writing the value at t = 1, and reset
 * writes the value at t = 0.
 */
using Rentetor.Tools.ValueTarget;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Values;

namespace Rentetor.Tools.FSM
{
    class PlayAnimationCurveTransition : ResetableTransitionView
    {
        [SerializeField] private CurveValueRef _curve;
        [SerializeField] private FloatValueRef _duration;
        [SerializeField] private FloatTarget _target;
        
        protected override IEnumerator GetRun()
        {
            float duration = _duration.SafeGetOrDefault();

            if (Mathf.Approximately(duration, 0f))
                yield break;

            float startTime = Time.time;
            float endTime;

            do
            {
                // Elapsed time scaled to 0..1; for example, 0.3 s into a 1.2 s run samples the
                // curve at t = 0.25.
                float currentTime = (Time.time - startTime) / duration;
                float value = Evaluate(currentTime);
                _target.SafeSetValue(value);
                yield return null;
            }
            while ((endTime = Time.time) < startTime + duration);

            // The final frame's t is usually below 1, so the end value is written explicitly.
            _target.SafeSetValue(Evaluate(1f));
        }

        /// <summary>
        /// Reset writes the start value at t = 0.
        /// </summary>
        protected override void OnReset()
        {
            _target.SafeSetValue(Evaluate(0f));
        }

        private float Evaluate(float t) => _curve.Evaluate(t);
    }
}
