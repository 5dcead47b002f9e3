/*
 * A flow post-processor that always supplies a routine and returns true; on its first step the
 * routine switches the referenced SkipTime back to normal mode when one is set, then ends.
 */
using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    public class ResetSkipTimeFlowPostProcessor : FlowPostProcessor
    {
        [SerializeField] private SkipTime _skipTime = default;

        protected override bool PostProcess(out IEnumerator postProcess)
        {
            postProcess = Run();
            return true;
        }

        private IEnumerator Run()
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
