/*
 * Fades a TextMeshPro text's alpha to fully visible or fully hidden over a set duration. On reset,
 * it snaps back to the alpha it starts from.
 */
using System.Collections;
using UnityEngine;
using TMPro;

namespace Rentetor.Tools.FSM
{
    internal class TextAlphaTransition : ResetableTransitionView
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private bool _show = true;
        [SerializeField] private float _duration = 1f;

        /// <summary>
        /// With _show true, From is 0 and To is 1; with _show false, the two swap.
        /// </summary>
        private float From
        {
            get
            {
                if (!_show)
                    return 1f;

                return 0f;
            }
        }
        private float To
        {
            get
            {
                if (!_show)
                    return 0f;
                return 1f;
            }
        }

        protected override IEnumerator GetRun()
        {
            return _text.LerpAlpha(To, _duration);
        }

        protected override void OnReset()
        {
            _text.SafeSetAlpha(From);
        }
    }
}
