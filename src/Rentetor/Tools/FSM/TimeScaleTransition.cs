/*
 * Sets Unity's global time scale to the configured value when the routine is first advanced.
 */
using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    internal class TimeScaleTransition : TransitionView
    {
        [SerializeField] private float _scale = 1f;
        protected override IEnumerator GetRun()
        {
            Time.timeScale = _scale;
            yield break;
        }
    }
}
