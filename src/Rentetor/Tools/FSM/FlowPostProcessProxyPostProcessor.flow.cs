/*
 * Nests another FlowPostProcess as one step, running all of its processors, with that flow's own
 * listener notifications, inside the outer flow.
 */
using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [CreateAssetMenu(
        fileName = "FlowPostProcessProxyPostProcessor.flow.asset",
        menuName = FlowPostProcessor.MenuName+nameof(FlowPostProcessProxyPostProcessor))]
    internal class FlowPostProcessProxyPostProcessor : FlowPostProcessor
    {
        [SerializeField] private FlowPostProcess _flow;

        protected override bool PostProcess(out IEnumerator postProcess)
        {
            // Always reports work, even when the nested flow has no processors.
            postProcess = _flow.PostProcess();
            return true;
        }
    }
}
