/*
 * Fades the shared black screen in or out as a transition, and on reset snaps it immediately back
 * to the opposite, starting state.
 */
using Rentetor.Tools.GUI;
using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    internal class BlackScreenTransition : ResetableTransitionView
    {
        [SerializeField] private bool _fadeIn;
        protected override IEnumerator GetRun()
        {
            return BlackScreen.Fade(_fadeIn);
        }

        protected override void OnReset()
        {
            BlackScreen.FadeImmediate(!_fadeIn);
        }
    }
}
