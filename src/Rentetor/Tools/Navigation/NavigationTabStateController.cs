/*
 * While registered, holds its own NavigationContext and registers itself as the tab listener for
 * UsedInputAction. OnTab reads the action's float value and moves toward _previous or _next.
 * Select can select the target, submit it, or both. Select, Resume, Deselect and Suspend write
 * UsedInputAction into _target or clear it, so observers of _target learn whether this
 * controller's selection is current.
 */
using Rentetor.Tools.FSM;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.InputSystem;
using Values;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// When <see cref="StateController.IsActive"/>, listens to the <see cref="NavigationManager"/>'s input system, to called <see cref="INavigableTab"/> when the <see cref="_target"/>
    /// was initiated by this controller.
    /// </summary>
    [RequireComponent(typeof(AStateControllerListener))]
    public class NavigationTabStateController : StateController, INavigationController, INavigableTab, INavigableSelect,
        INavigableDeselect, INavigableSuspend, INavigableResume, INavigableIgnoreListener
    {
        // Serialized Fields

        [SerializeField, Tooltip("The event received on _next or _previous Navigable.")]
        private InputActionValueRef _inputAction = new InputActionValueRef();

        [SerializeField, Tooltip("The manager that drive this controller's behaviour."), SpaceArea(order = 1)]
        private NavigationManager _manager;

        [SerializeField, Tooltip("The Navigable used first on a \"Previous\" event in relation to the selected Navigable.")]
        private NavigableValueRef _previous;

        [SerializeField, Tooltip("The Navigable used first on a \"Next\" event in relation to the selected Navigable.")]
        private NavigableValueRef _next;

        [SerializeField, Tooltip("Determines if the newly selected Navigable should be submitted."), SpaceArea(order = 1)]
        private bool _submitNav = true;

        [SerializeField, Tooltip("Determines if the newly selected Navigable should be selected."), SpaceArea(order = 1)]
        private bool _selectNav;

        [SerializeField, Tooltip("The InputActionTarget used by the TabReformer object" + "watching this controller selection."), SpaceArea(order = 1)]
        private InputActionTarget _target;

        // Fields

        private NavigationContext _context;

        /// <summary>
        /// The serialized action takes precedence. Otherwise the manager's tab input is used, and
        /// the result is null when neither exists.
        /// </summary>
        private InputAction UsedInputAction => _inputAction.SafeGetOrDefault() ?? _manager.Safe()?.TabNavigationInput;

        public NavigationContext Context => _context;

        // Methods

        protected override void AdditionalRegister(bool toggle)
        {
            base.AdditionalRegister(toggle);
            if (toggle) { ActivateNavigation(); }
            else { DeactivateNavigation(); }
        }

        protected void ActivateNavigation()
        {
            _context = _manager.RequestContext(this);
            // DeactivateNavigation unregisters with UsedInputAction resolved again, so it must
            // still resolve to the action registered here.
            _context.Register<INavigableTab>(NavigationInterfaceMessage.NavigationTab, this, UsedInputAction, true);
        }

        protected void DeactivateNavigation()
        {
            // Guards against deactivating twice. _context is set to null only after the release.
            if (_context == null) { return; }
            _context.Register<INavigableTab>(NavigationInterfaceMessage.NavigationTab, this, UsedInputAction, false);
            _manager.ReleaseContext(this);
            _context = null;
        }

        protected override void Activate()
        {
            // Intentionally empty - Activation determined by property.
        }

        protected override void Deactivate()
        {
            // Intentionally empty - Activation determined by property.
        }

        protected override void CleanUp()
        {
            // Intentionally empty - Nothing to Clean here
        }

        public void OnSelect(NavigationContext context) => _target.SafeSetValue(UsedInputAction);

        public void OnDeselect(NavigationContext context) => _target.SafeSetValue(null);

        public void OnTab(NavigationContext context)
        {
            // Nothing happens if the value cannot be read. A negative value goes to _previous, and
            // zero or a positive value goes to _next. For example, -1 selects _previous and 0
            // selects _next.
            if (!context.InputAction.SafeTryReadValue(out float value)) { return; }
            if (value < 0) { Select(context, _previous); }
            else { Select(context, _next); }
        }

        public void OnResume(NavigationContext context) => _target.SafeSetValue(UsedInputAction);

        /// <summary>
        /// Suspension clears _target just like a deselect, and OnResume restores the action.
        /// </summary>
        public void OnSuspend(NavigationContext context) => OnDeselect(context);

        /// <summary>
        /// With both flags off, it returns false without touching the context. For example, with
        /// _submitNav on and _selectNav off, it selects the navigable, submits it to the head, then
        /// clears the selection, so only the submit remains.
        /// </summary>
        private bool Select(NavigationContext context, ANavigable navigable)
        {
            if (navigable == null) { return false; }
            if (!_selectNav && !_submitNav) { return false; }
            context.Select(navigable);
            // Select only: the result is whether selecting left the context used.
            if (!_submitNav) { return context.IsUsed; }

            // The use state is saved and reset so that the submit call starts from an unused
            // context. If nothing reacted, the earlier use is restored below.
            bool used = context.IsUsed; context.ResetUse();
            bool reacted = context.CallOnHead<INavigableSubmit>(NavigationInterfaceMessage.NavigationSubmit, out _);
            if (!_selectNav) { context.ClearSelect(); }
            if (used && !reacted) { context.Use(); }

            // Reports success if either the selection or the submit consumed the input.
            return used || reacted;
        }
    }
}
