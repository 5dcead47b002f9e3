/*
 * Shows the input action a subclass picks for the viewed state-controller context: _show is true
 * and _target holds the action while one is found, and both are cleared otherwise. Selection,
 * resume, input field changes and context switches re-evaluate it; suspend clears it.
 */
using Rentetor.Tools.Inputs;
using UnityEngine.InputSystem;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Navigation
{
    public abstract class ANavigationHandlerView : ANavigationStateControllerView,
        INavigableSelect, INavigableSuspend, INavigableResume,
        INavigationInputFieldChange
    {
        [SerializeField] InputActionTarget _target;
        [SerializeField] BoolTarget _show;

        protected abstract bool TryGetListenedInputAction(NavigationContext context, out InputAction action);

        protected override void OnContextChange(NavigationContext context)
        {
            base.OnContextChange(context);
            Process(context);
        }

        public void OnSelect(NavigationContext context) => Process(context);
        public void OnSuspend(NavigationContext context) => Process(null);
        public void OnResume(NavigationContext context) => Process(context);
        public void OnInputFieldChange(NavigationContext context) => Process(context);

        protected void Process(NavigationContext context)
        {
            // A missing or inactive context, or no action found, clears the display.
            if (context is null || !context.IsActive)
            {
                Process(context, null);
                return;
            }

            if(!TryGetListenedInputAction(context, out var action))
            {
                Process(context, null);
                return;
            }

            Process(context, action);
        }

        private void Process(NavigationContext context, InputAction action)
        {
            // Values are written only when they change.
            _show.SafeSetValueIfChange(action is not null);
            _target.SafeSetValueIfChange(action);
        }
    }
}
