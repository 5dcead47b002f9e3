/*
 * Holds a NavigationContext from _manager while this state controller is registered, and selects a
 * first navigable in it. Activation happens in AdditionalRegister, or, with _delayActivation, in
 * UpdateController, which also re-requests the context each frame if it is lost. OnReleaseContext
 * clears _context. When _saveContextBetweenState is set, it also suspends the context and stores
 * an inactive pooled copy in _sharedSavedContext (or in _context), which ActivateNavigation hands
 * back to the manager on re-entry. Submit and Cancel can consume the context and request the next
 * FSM state.
 */
using Rentetor.Tools.FSM;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using Values;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// When active, controls the navigation state within <see cref="NavigationManager"/>, maintaining an active navigation.
    /// </summary>
    [RequireComponent(typeof(AStateControllerListener))]
    public class NavigationStateController : StateController, INavigationController, INavigationControllerReleaseContext,
        INavigableSubmit, INavigableCancel, INavigableUpdate
    {
        // Serialized Fields

        [SerializeField, Tooltip("The BoolValueRef checked on a frame by frame basis to determine if the controller should check if it's navigation is still active and active it if not possible."),
         SpaceArea(order = 2)]
        private BoolValueRef _delayActivation = new(true);

        [SerializeField, Tooltip("The NavigationManager used for this controller."), SpaceArea(order = 1)]
        private NavigationManager _manager;

        [SerializeField, Tooltip("The first Maintained INavigable to be selected in relation to this controller's navigation."),
         SpaceArea(order = 1)]
        private NavigableValueRef _firstSelected;

        [SerializeField, FormerlySerializedAs("_firstSelected"), Tooltip("If no Maintained INavigable has been provided in _firstSelected, will try to find and select a INavigable from the given GameObject if not null.")]
        private GameObjectValueRef _firstSelectedRoot;

        [SerializeField, Tooltip("The GameObject that will receive an ExecuteEvents.Cancel message when Cancel is called while a NavigationContext is Used."),
         SpaceArea(order = 1)]
        private GameObjectValueRef _cancelSubmitTarget;

        [SerializeField, Tooltip("Determines if TryRequestNextState should be called on Submit."), SpaceArea(order = 1)]
        private bool _tryCallNextStateOnSubmit;

        [SerializeField, Tooltip("Determines if TryRequestNextState should be called on Cancel.")]
        private bool _tryCallNextStateOnCancel;

        /// <summary>
        /// When true, a released context is suspended and kept as an inactive pooled copy.
        /// ActivateNavigation then restores that copy through the manager instead of requesting a
        /// new context.
        /// </summary>
        [SerializeField, Tooltip("Determines if this controller should keep one context alive for reuse when going to and from a same state."), SpaceArea(order = 1)]
        private bool _saveContextBetweenState;

        // This ref is supposed to be "shared" between all state controller on the Player that needs this behaviour. This work as long as they are not active at the same time.
        [SerializeField, Tooltip("The ref object where the context is saved on release.")]
        private NavigationContextReference _sharedSavedContext;

        // Fields

        private NavigationContext _context;

        public NavigationContext Context => _context;

        // Methods

        protected override void AdditionalRegister(bool toggle)
        {
            base.AdditionalRegister(toggle);
            if (toggle)
            {
                // With delayed activation, registering does not activate. UpdateController
                // activates on a later frame instead.
                if (_delayActivation) { return; }
                ActivateNavigation();
            }
            else { DeactivateNavigation(); }
        }

        protected void ActivateNavigation()
        {

            // An assigned shared reference takes precedence even when it holds nothing. In that
            // case savedContext is null and a new context is requested. The local _context is used
            // only when no shared reference is assigned.
            NavigationContext savedContext =
                _sharedSavedContext.IsNotNull()
                    ? _sharedSavedContext.SafeGetObject()
                    : _context;

            if (_saveContextBetweenState && savedContext != null)
            {
                // RestoreContext may return a different instance. The old saved context is then
                // returned to StaticPooler, and the shared slot is cleared if it still points to
                // it, so the freed object is not restored again.
                NavigationContext refreshedContext = _manager.RestoreContext(this, savedContext);
                if (!ReferenceEquals(savedContext, refreshedContext) && savedContext != null)
                {
                    StaticPooler.Free(savedContext);
                    if (ReferenceEquals(savedContext, _sharedSavedContext.SafeGetObject())) { _sharedSavedContext.SafeSetObject(null); }
                }
                _context = refreshedContext;
                // A restored context keeps its earlier selection. The first navigable is chosen
                // only if the context is active and nothing is selected.
                if (_context.IsActive && _context.Selected == null) { _context.Select(GetFirstNavigable(_context)); }
            }
            else
            {
                // A new context always gets the first navigable selected, which may be null if
                // GetFirstNavigable finds nothing.
                _context = _manager.RequestContext(this);
                _context.Select(GetFirstNavigable(_context));
            }
        }

        /// <summary>
        /// This only asks the manager to release the context. _context is cleared in
        /// OnReleaseContext, which ignores any context other than _context.
        /// </summary>
        protected void DeactivateNavigation() => _manager.ReleaseContext(this);

        protected override void Activate()
        {
            // Intentionally empty - Activation determined by property.
        }

        protected override void UpdateController()
        {
            base.UpdateController();
            // Runs each frame while delayed activation is on. It returns only if _context still
            // names this controller and still has a manager; otherwise the context is requested or
            // restored again.
            if (!_delayActivation) { return; }
            if (_context != null && Equals(_context.Controller) && _context.Manager.IsNotNull())
            {
                return;
            }

            ActivateNavigation();
        }

        protected override void Deactivate()
        {
            // Intentionally empty - Activation determined by property.
        }

        protected override void CleanUp()
        {
            // Intentionally empty - Nothing to Clean here
        }

        public void OnReleaseContext(NavigationContext context)
        {
            // Releases of contexts this controller does not currently hold are ignored.
            if (!ReferenceEquals(_context, context)) { return; }
            _context = null;

            if (!_saveContextBetweenState) { return; }
            NavigationContext oldContext = _sharedSavedContext.SafeGetObject();
            // The shared slot holds one context, so a different context already stored there is
            // freed before it is overwritten.
            if (oldContext != null && !ReferenceEquals(oldContext, context)) { StaticPooler.Free(oldContext); }
            // Suspend listeners on the stack are notified before pooling. PoolInactive then writes
            // the inactive copy back into _context and the shared slot, so ActivateNavigation can
            // find it again.
            context.CallOnStack(NavigationInterfaceMessage.NavigationSuspend, out INavigableSuspend _);
            context.PoolInactive(out _context);
            _sharedSavedContext.SafeSetObject(_context);
        }

        public void OnSubmit(NavigationContext context)
        {
            if (!_tryCallNextStateOnSubmit) { return; }
            TryRequestNextState(context);
        }

        public void OnCancel(NavigationContext context)
        {
            GameObject goTarget = _cancelSubmitTarget.SafeGetOrDefault();
            // Cancel first sends a submitHandler event to _cancelSubmitTarget. If context.Execute
            // reports that it ran, the state machine is not advanced.
            if (context.Execute(goTarget, ExecuteEvents.submitHandler)) { return; }
            if (!_tryCallNextStateOnCancel) { return; }

            TryRequestNextState(context);
        }

        public void OnUpdate(NavigationContext context)
        {
            // Returns while the context has a live selection. Otherwise it picks the first
            // navigable, and selects it only if one exists and context.Use() succeeds.
            if (context?.Selected.SafeIsNotNull() ?? false) { return; }
            INavigable firstNavigable = GetFirstNavigable(context);
            if (firstNavigable.SafeIsNull() || !context.Use()) { return; }
            context.Select(firstNavigable);
        }

        private bool TryRequestNextState(NavigationContext context)
        {
            // CanRequestNextState is checked before Use, so a refused request does not consume the
            // context.
            if (!CanRequestNextState()) { return false; }
            if (!context.Use()) { return false; }
            return TryRequestNextState();
        }

        /// <summary>
        /// The first navigable is searched in this order: the fixed _firstSelected, then a
        /// navigable found from _firstSelectedRoot, then one found from this GameObject. If none is
        /// found, it logs through the context and returns null.
        /// </summary>
        private INavigable GetFirstNavigable(NavigationContext context)
        {
            INavigable firstListenable = _firstSelected.SafeGetOrDefault();
            if (firstListenable != null) { return firstListenable; }
            if (context.TryGetNavigable(_firstSelectedRoot, out firstListenable)) { return firstListenable; }
            if (context.TryGetNavigable(gameObject, out firstListenable)) { return firstListenable; }

            context?.Log($"{nameof(GetFirstNavigable)}", this);
            return null;
        }

        private void SetFirstSelected()
        {
            if (!gameObject.TryGetComponentInChildren(false, out ANavigable navigable)) { return; }
            // Does nothing when no ANavigable is found in the children. Otherwise it creates the
            // reference or sets the existing one to that navigable.
            if (_firstSelected == null) { _firstSelected = new NavigableValueRef(navigable); } else { _firstSelected.SetFixed(navigable); }
        }
    }
}
