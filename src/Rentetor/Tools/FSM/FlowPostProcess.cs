/*
 * Runs a list of post-processor assets one after another as a coroutine and reports progress to
 * listeners. A listener receives (null, true) when the run starts, then (processor, true) and
 * (processor, false) around each processor that yields work, and (null, false) when it ends.
 * Dependency loading and release are handed to each processor in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [CreateAssetMenu(
        fileName = nameof(FlowPostProcess),
        menuName = "Rentetor/FSM/" + nameof(FlowPostProcess) + "/" + nameof(FlowPostProcess))]
    public class FlowPostProcess : RentetorScriptableObject
    {
        /// <summary>
        /// Processors run in this list order.
        /// </summary>
        [SerializeField] private List<FlowPostProcessor> _postProcessors;
        private Action<FlowPostProcessor,bool> _onPostProcessorTrigger;
        private List<UnityEngine.Object> _listeners;
        private List<UnityEngine.Object> Listeners => _listeners ??= new List<UnityEngine.Object>();

        public IEnumerator LoadDependencies()
        {
            foreach (var postProcessor in _postProcessors)
            {
                // Loads run one after another, each finishing before the next one starts.
                yield return postProcessor.LoadDependencies();
            }
        }

        public void ReleaseDependencies()
        {
            foreach (var postProcessor in _postProcessors)
            {
                postProcessor.ReleaseDependencies();
            }
        }

        public IEnumerator PostProcess()
        {
            _onPostProcessorTrigger?.Invoke(null,true);
            foreach (var postProcessor in _postProcessors)
            {
                // A processor that returns false is skipped without any notification.
                if (postProcessor.GetPostProcess(out var postProcess))
                {
                    _onPostProcessorTrigger?.Invoke(postProcessor,true);
                    yield return postProcess;
                    _onPostProcessorTrigger?.Invoke(postProcessor,false);
                }
            }
            _onPostProcessorTrigger?.Invoke(null,false);
        }

        public IEnumerable<FlowPostProcessor> PostProcessors => _postProcessors;

        /// <summary>
        /// A listener added twice is stored twice, and each call with toggle false removes one copy
        /// and one delegate.
        /// </summary>
        internal void Listen(
            UnityEngine.Object listener,
           Action<FlowPostProcessor,bool> onPostProcessorTrigger, bool toggle)
        {
            if (toggle)
            {
                Listeners.Add(listener);
                _onPostProcessorTrigger += onPostProcessorTrigger;
            }
            else 
            {
                _onPostProcessorTrigger -= onPostProcessorTrigger;
                Listeners.Remove(listener);
            }
        }
    }

    /// <summary>
    /// Base for one post-process step. A subclass reports through PostProcess whether it has work,
    /// and may override the dependency hooks, which do nothing by default.
    /// </summary>
    public abstract class FlowPostProcessor : RentetorScriptableObject
    {
        public const string MenuName = "Rentetor/FSM/FlowPostProcessor/";
        /// <summary>
        /// Return false to be skipped; when true, the out routine is yielded by FlowPostProcess.
        /// </summary>
        protected abstract bool PostProcess(out IEnumerator postProcess);
        internal IEnumerator LoadDependencies()
        {
            yield return LoadDependenciesImpl();
        }
        internal void ReleaseDependencies()
        {
            ReleaseDependenciesImpl();
        }
        public bool GetPostProcess(out IEnumerator postProcess)
        {
            return PostProcess(out postProcess);
        }
        protected virtual IEnumerator LoadDependenciesImpl()
        {
            yield break;
        }

        protected virtual void ReleaseDependenciesImpl()
        {
        }
    }
}
