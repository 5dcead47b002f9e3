/*
 * Cycles a TextMeshPro text's vertex colors over a fixed number of Tick frames, sampling one
 * gradient for the top corners and another for the bottom. While the component is enabled, the
 * text's color gradient preset is set aside; it is restored on disable.
 */
using System;
using TMPro;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    internal class AnimTextGradient : MonoBehaviour
    {
        [SerializeField]
        private int _tickDuration = 15;

        [SerializeField]
        private Gradient _top = null;

        [SerializeField]
        private Gradient _bottom = null;

        [SerializeField]
        private TMP_Text _text = null;

        private Action _onTick = null;
        private Action OnTickAction => _onTick ??= OnTick;

        private TMP_ColorGradient _backupGradient = null;

        private void OnEnable()
        {
            if (_text)
            {
                // The preset is cleared because TextMeshPro prefers it over colorGradient, which
                // is what OnTick writes.
                _backupGradient = _text.colorGradientPreset;
                _text.colorGradientPreset = null;
            }

            Register(true);
        }

        private void OnDisable()
        {
            Register(false);

            if (_text)
            {
                _text.colorGradientPreset = _backupGradient;
            }
        }

        private void Register(bool toggle)
        {
            Tick.Register(OnTickAction, toggle);
        }

        private void OnTick()
        {
            // A duration of zero or less would divide by zero, so the animation pauses instead.
            if (_text == null || _tickDuration <= 0) return;

            // Position in the cycle, e.g. tick 20 with a duration of 15 gives 5/15 = 0.33.
            int frame = Tick.CurrentFrame % _tickDuration;

            var topLeft = _top.Evaluate((float)frame / _tickDuration);
            var bottomLeft = _bottom.Evaluate((float)frame / _tickDuration);

            // Left and right corners share a color, so the text shades from top to bottom only.
            _text.colorGradient = new VertexGradient(topLeft, topLeft, bottomLeft, bottomLeft);
        }
    }
}
