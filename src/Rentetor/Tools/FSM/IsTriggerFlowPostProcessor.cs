/*
 * Reports whether one chosen post-processor of a flow post-process is running. The component's own
 * enabled flag holds that state, and OnEnable/OnDisable mirror it into a bool target. Awake clears
 * the target, disables the component and subscribes to the process. The callback then enables the
 * component when the matching processor starts and disables it when it ends.
 */
using Rentetor.Tools.ValueTarget;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    class IsTriggerFlowPostProcessor : MonoBehaviour
    {
        [SerializeField] private FlowPostProcess _process;
        [SerializeField] private FlowPostProcessor _processor;
        [SerializeField] private BoolTarget _target;

        private Action<FlowPostProcessor, bool> _onFlowTriggerCallback;
        private Action<FlowPostProcessor, bool> OnFlowTriggerCallback => _onFlowTriggerCallback ??= (flow, start) => { OnFlowTrigger(flow, start); };

        private void Awake()
        {
            _target.SafeSetValue(false);
            // Disabling inside Awake keeps OnEnable from running on load, so the target stays
            // false until the first start callback.
            enabled = false;
            Register(true);
        }

        private void OnEnable()
        {
            _target.SafeSetValue(true);
        }

        private void OnDisable()
        {
            _target.SafeSetValue(false);
        }

        private void OnDestroy()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            if (_process)
                _process.Listen(this, OnFlowTriggerCallback, toggle);
        }

        private void OnFlowTrigger(FlowPostProcessor processor, bool start)
        {
            // Callbacks for any other processor of the same process are ignored.
            if (processor == _processor)
                enabled = start;
        }

        private IEnumerable<FlowPostProcessor> Processors
        {
            get
            {
                if (_process != null)
                    return _process.PostProcessors;

                return null;
            }
        }
    }
}
