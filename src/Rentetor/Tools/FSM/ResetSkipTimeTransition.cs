/*
 * A transition view whose run routine switches the referenced SkipTime back to normal mode, if
 * set, and ends at once without waiting.
 */
using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    public class ResetSkipTimeTransition : TransitionView
    {
        [SerializeField] private SkipTime _skipTime = default;

        protected override IEnumerator GetRun()
        {
            if(_skipTime.IsNotNull())
            {
                _skipTime.NormalMode();
                yield break;
            }
            yield break;
        }
    }
}
