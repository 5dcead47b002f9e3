/*
 * Loops a color gradient over a set duration and writes the sampled color to a ColorTarget every
 * frame. Enabling the component restarts the loop at _startTime. A missing or near-zero duration
 * leaves the target on the last color it received.
 */
using System;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.ValueTarget;
using Values;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI {
    public class AnimColorGradient : MonoBehaviour {
        [SerializeField]
        private ColorGradientValueRef _gradient;

        [SerializeField]
        private FloatValueRef _duration;

        [SerializeField]
        private ColorTarget _target;

        [SerializeField]
        private float _startTime = 0;

        private Single _time = -1;

        private void OnEnable() {
            _time = _startTime;
        }

        private void Update() {
            var duration = _duration.SafeGetOrDefault();
            // Returning here skips the division by duration below, so the target keeps its
            // previous color.
            if(Mathf.Approximately(duration, 0)) {
                return;
            }

            _time = (_time + Time.deltaTime).PositiveModulo(duration);

            // Dividing by duration turns elapsed time into a gradient position; with duration 2
            // and _time 0.5, t is 0.25.
            var t = _time / duration;
            var color = GetColor(t);
            _target.SafeSetValue(color);
        }

        private void OnDisable() {

        }

        private Color GetColor(Single t) {
            return _gradient.SafeGetOrDefault().Evaluate(t);
        }
    }
}
