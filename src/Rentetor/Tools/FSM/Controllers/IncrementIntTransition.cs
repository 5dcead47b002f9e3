/*
 * Animates an integer target from its current value by an increment over a duration. It reports
 * curve-shaped progress to a float target each frame and always ends exactly on the target value.
 */
using System.Collections;
using UnityEngine;
using Rentetor.Tools.ValueTarget;
using Values;

namespace Rentetor.Tools.FSM.Controllers
{
    internal class IncrementIntTransition : TransitionView
    {
        [SerializeField] private FloatValueRef _duration;
        [SerializeField] private CurveValueRef _curve;
        [SerializeField] private IntValueRef _incrementation;

        [SerializeField] private IntTarget _output;
        [SerializeField] private FloatTarget _progress;

        protected override IEnumerator GetRun()
        {
            int incrementation = _incrementation.SafeGetOrDefault();

            int output = _output.SafeGetValue();
            int target = output + incrementation;
            float duration = _duration.SafeGetOrDefault();
            // A zero or negative duration skips the animation and jumps straight to the final
            // progress and value.
            if (duration <= 0f)
            {
                _progress.SafeSetValue(_curve.Evaluate(1f));
                _output.SafeSetValue(target);
                yield break;
            }

            for (float timer = Time.deltaTime; timer < duration; timer += Time.deltaTime)
            {
                float progress = _curve.Evaluate(timer / duration);
                _progress.SafeSetValue(progress);

                // Example: output 10, increment 5, progress 0.5 gives Lerp 12.5, floored to 12.
                // Mathf.Lerp clamps progress to 0..1, so curve overshoot cannot push the value
                // past either endpoint.
                int current = Mathf.FloorToInt(Mathf.Lerp(output, target, progress));
                _output.SafeSetValue(current);
                yield return null;
            }

            _progress.SafeSetValue(_curve.Evaluate(1f));
            _output.SafeSetValue(target);
        }
    }
}
