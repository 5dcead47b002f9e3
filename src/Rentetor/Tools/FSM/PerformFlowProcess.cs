/*
 * Transition view whose run is a flow post-process. The process's dependencies are loaded in Start
 * and released on destroy. GetRun returns the post-process enumerator, or null when the field is
 * null.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.FSM
{
    class PerformFlowProcess : TransitionView
    {
        [SerializeField] private FlowPostProcess _postProcess;

        private IEnumerator Start()
        {
            yield return _postProcess.LoadDependencies();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _postProcess.ReleaseDependencies();
        }

        protected override IEnumerator GetRun()
        {
            return _postProcess?.PostProcess();
        }
    }
}
