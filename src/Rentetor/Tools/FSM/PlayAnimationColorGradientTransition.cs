/*
 * Samples a color gradient over a duration and writes the color to a target each frame. The last
 * write is the gradient's end color at t = 1, and a zero duration skips the run. Reset writes the
 * start color at t = 0.
 */
using Rentetor.Tools.ValueTarget;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using Values;

namespace Rentetor.Tools.FSM
{
    class PlayAnimationColorGradientTransition : ResetableTransitionView
    {
        [SerializeField] private ColorGradientValueRef _gradient;
        [SerializeField] private FloatValueRef _duration;
        [SerializeField] private ColorTarget _target;

        protected override IEnumerator GetRun()
        {
            float duration = _duration.SafeGetOrDefault();

            if (Mathf.Approximately(duration, 0f))
                yield break;

            float startTime = Time.time;
            float endTime;

            do
            {
                // Normalized time; for example, 0.5 s into a 2 s run gives t = 0.25.
                float currentTime = (Time.time - startTime) / duration;
                Color c = GetColor(currentTime);
                _target.SafeSetValue(c);
                yield return null;
            }
            while ((endTime = Time.time) < startTime + duration);

            // The last sampled frame may fall short of 1, so the exact end color is written here.
            _target.SafeSetValue(GetColor(1f));
        }

        private Color GetColor(float t) => _gradient.SafeGetOrDefault().Evaluate(t);

        protected override void OnReset() => _target.SafeSetValue(GetColor(0f));
    }
}
