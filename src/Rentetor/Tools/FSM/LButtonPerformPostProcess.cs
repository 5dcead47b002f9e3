/*
 * Starts a flow post-process as a coroutine each time the button is clicked, listening only while
 * this component is enabled. The coroutine handle is kept so a later click can see whether the
 * previous run is still going. A click during a run is ignored unless interruption is enabled.
 * With interruption enabled, the old coroutine is stopped and a new one replaces it.
 */
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.GUI;
using System;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/LButtonPerformPostProcess")]
    public class LButtonPerformPostProcess : MonoBehaviour
    {
        [SerializeField] private LButton _button;
        [SerializeField] private FlowPostProcess _postProcess;
        [SerializeField] private bool _interruptPostProcess;

        private Action _onClickAction;
        private WaitForRentetorCoroutine _coroutine;

        private Action OnClickAction => _onClickAction ??= OnClick;

        private void OnEnable()
        {
            Register(true);
        }

        private void OnDisable()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            _button.ListenClick(OnClickAction, toggle);
        }

        private void OnClick()
        {
            if (!_coroutine.IsNullOrStopped())
            {
                if (!_interruptPostProcess)
                    return;

                _coroutine.SafeStopIfRunning();
                // Cleared after stopping, then replaced with the new handle on the next line.
                _coroutine = null;
            }

            _coroutine = _postProcess.PostProcess().StartCoroutine();
        }
    }
}
