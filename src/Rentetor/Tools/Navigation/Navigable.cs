/*
 * Bridges navigation-context callbacks to Unity EventSystem handlers on a configurable target
 * object, and mirrors its selection, submit and cancel state into bool targets. Each OnX callback
 * may run an ExecuteEvents handler through the context and consume the context with Use, then
 * calls CheckChanges to publish _isSelected, _isSubmitDown and _isCancelDown. Interactability
 * combines an optional bool getter, a UIInteractable component that is added if missing, and
 * isActiveAndEnabled. Changes from the getter or the UIInteractable funnel into
 * OnNavigationChange, which forwards to the base class only when the combined value has flipped
 * since the last report.
 */
namespace Rentetor.Tools.Navigation
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Rentetor.Tools.GUI;
    using Rentetor.Tools.ValueTarget;
    using Values;

    [DisallowMultipleComponent]
    public class Navigable : ANavigable, INavigable, INavigableUpdate, INavigableSubmit, INavigableCancel, INavigableSelect, INavigableDeselect, INavigableSuspend, INavigableResume, INavigableMove
    {
        [SerializeField] private BoolTargetGetter    _isInteractable;
        [SerializeField] private GameObjectValueRef  _target;
        /// <summary>
        /// Gates both the submit forwarding in OnSubmit and the whole of OnCancel.
        /// </summary>
        [SerializeField] private bool                _sendSubmit = true;
        [SerializeField] private BoolTarget          _isNavigate;
        [SerializeField] private BoolTarget          _isSubmit;
        [SerializeField] private BoolTarget          _isCancel;
        /// <summary>
        /// When set, a consumed submit (or submit-on-select) first unwinds the context stack with
        /// PopUntilUsed and selects what it returns, before the submit handler runs.
        /// </summary>
        [SerializeField] private bool                _popOnSubmit;
        [SerializeField] private bool                _sendSelect;
        [SerializeField] private bool                _sendSubmitOnSelect;
        [SerializeField] private bool                _sendMove;
        /// <summary>
        /// OnMove sends to this object first, falls back to _target, and then to this component's
        /// own gameObject.
        /// </summary>
        [SerializeField] private GameObjectValueRef  _moveTarget;
        /// <summary>
        /// Runtime-only state, reset by the select, deselect, suspend and resume callbacks and
        /// pushed out by CheckChanges.
        /// </summary>
        [System.NonSerialized] private bool          _isSelected;
        [System.NonSerialized] private bool _isSubmitDown = false;
        /// <summary>
        /// Only OnCancel writes this; deselect, suspend and resume leave it unchanged.
        /// </summary>
        [System.NonSerialized] private bool _isCancelDown = false;

        private System.Action<bool>         _onInteractionChangeCallback;
        private UIInteractable              _interactable;
        private bool                        _wasInteractable;

        /// <summary>
        /// The delegate is created once and reused, so the same instance is added in Register(true)
        /// and removed in Register(false).
        /// </summary>
        private System.Action<bool>         OnInteractionChangeCallback => _onInteractionChangeCallback ?? (_onInteractionChangeCallback = OnInteractionChange);
        /// <summary>
        /// Resolved on first use: an existing UIInteractable is reused, otherwise one is added to
        /// this gameObject.
        /// </summary>
        private UIInteractable              Interactable => _interactable ??= TryGetComponent<UIInteractable>(out var interactable) ? interactable : gameObject.AddComponent<UIInteractable>();
        /// <summary>
        /// All three must hold; the getter is read through SafeGetValue(true).
        /// </summary>
        public override bool                IsInteractable => _isInteractable.SafeGetValue(true) && Interactable.AllowInteraction && isActiveAndEnabled;
        GameObject                          INavigable.gameObject => gameObject;

        // UNITY FUNCTIONS

        protected override void             OnEnable()
        {
            base.OnEnable();
            // Registration happens after base.OnEnable, and the change check runs last so it sees
            // the listeners already in place.
            Register(true);
            OnNavigationChange();
        }

        protected override void             OnDisable()
        {
            // Listeners are removed before the base disable; the final check then reads
            // IsInteractable as false, because isActiveAndEnabled is false during OnDisable.
            Register(false);
            base.OnDisable();
            OnNavigationChange();
        }

        // INTERFACE
        public void         OnSelect(NavigationContext context)
        {
            _isSelected      = true;
            // A new selection never starts with submit held down.
            _isSubmitDown    = false;
            bool returnValue = false;

            if (_sendSelect == true)
            {
                context.Log("OnSelect", this, LogType.Log);
                returnValue = Execute<ISelectHandler>(context, ExecuteEvents.selectHandler);
            }

            // With submit-on-select, either a handled select event or a successful Use is enough
            // to force the submit onto the target.
            if (_sendSubmitOnSelect == true)
            {
                returnValue |= context.Use();

                if (returnValue == true)
                {
                    if (_popOnSubmit == true)
                    {
                        context.Log("OnSelect Submit Pop", this, LogType.Log);

                        if (context.PopUntilUsed(out INavigable navigable) == true)
                        {
                            context.Select(navigable);
                        }
                    }

                    context.Log("OnSelect Submit", this, LogType.Log);
                    context.ForceExecute(_target.SafeGetOrDefault(), ExecuteEvents.submitHandler);
                }
            }

            // The context is consumed whether or not any handler ran.
            context.Use();

            CheckChanges();
        }

        public void         OnSubmit(NavigationContext context)
        {
            // Submits are ignored unless the context's current selection matches this navigable.
            if (context.MatchSelected(this) == false)
            {
                return;
            }

            bool returnValue = false;

            if (_popOnSubmit == true)
            {
                // The pop happens before the submit, so the submit handler runs after the stack
                // has unwound. If this Use succeeds, returnValue stays true even when the second
                // Use below fails.
                returnValue = context.Use();

                if (returnValue == true)
                {
                    context.Log("OnSubmit Pop", this, LogType.Log);

                    if (context.PopUntilUsed(out INavigable navigable) == true)
                    {
                        context.Select(navigable);
                    }
                }
            }

            if (_sendSubmit == true)
            {
                returnValue |= context.Use();
                // Submit counts as held down exactly when the submit event was delivered. For
                // example, a failed Use with _popOnSubmit off leaves it false.
                _isSubmitDown = returnValue;

                if (returnValue == true)
                {
                    context.Log("OnSubmit", this, LogType.Log);
                    context.ForceExecute(_target.SafeGetOrDefault(), ExecuteEvents.submitHandler);
                }
            }

            CheckChanges();
        }


        public void         OnCancel(NavigationContext context)
        {
            if (_sendSubmit == false)
            {
                return;
            }

            context.Log("OnCancel", this, LogType.Log);
            // The cancel target falls back to this gameObject when _target yields null; the
            // handler's result becomes the published cancel state.
            _isCancelDown = Execute<ICancelHandler>(context, _target.SafeGetNotNullOrDefault(gameObject), ExecuteEvents.cancelHandler);
            CheckChanges();
        }

        public void         OnUpdate(NavigationContext context)
        {
            // Forwards the per-frame update only; no state is republished.
            Execute<IUpdateSelectedHandler>(context, ExecuteEvents.updateSelectedHandler);
        }

        public void         OnDeselect(NavigationContext context)
        {
            _isSelected   = false;
            _isSubmitDown = false;

            // The deselect handler is executed only when _sendSelect is set, and the log line is
            // written only if the handler reports success.
            if (_sendSelect == true && Execute<IDeselectHandler>(context, ExecuteEvents.deselectHandler) == true)
            {
                context.Log("OnDeselect", this, LogType.Log);
            }

            CheckChanges();
        }

        public void         OnMove(NavigationContext context)
        {
            if (_sendMove == false)
            {
                return;
            }

            GameObject target = _moveTarget.SafeGetNotNullOrDefault(_target.SafeGetNotNullOrDefault(gameObject));

            if (Execute<IMoveHandler>(context, target, ExecuteEvents.moveHandler) == true)
            {
                context.Log("OnMove", this, LogType.Log);
            }

            CheckChanges();
        }

        public void         OnSuspend(NavigationContext context)
        {
            // A deselect is sent only if this was selected. ForceExecuteWithoutUse is used so that
            // suspending does not consume the context.
            if (_isSelected == true && _sendSelect == true)
            {
                context.ForceExecuteWithoutUse<IDeselectHandler>(_target.SafeGetOrDefault(), ExecuteEvents.deselectHandler);
            }

            _isSelected   = false;
            _isSubmitDown = false;
            CheckChanges();
        }

        public void         OnResume(NavigationContext context)
        {
            // The select is sent on resume regardless of whether this was selected before the
            // suspend.
            if (_sendSelect == true)
            {
                context.ForceExecuteWithoutUse<ISelectHandler>(_target.SafeGetOrDefault(), ExecuteEvents.selectHandler);
            }

            _isSelected   = true;
            _isSubmitDown = false;
            CheckChanges();
        }

        // PRIVATES
        private void                Register(bool toggle)
        {
            _isInteractable.SafeRegister(this, OnInteractionChangeCallback, toggle);

            if (toggle)
            {
                Interactable.OnInteractionChanged += OnInteractionChangeCallback;
            }
            else
            {
                Interactable.OnInteractionChanged -= OnInteractionChangeCallback;
            }
        }

        private void                OnInteractionChange(bool isInteractable)
        {
            OnNavigationChange();
        }

        public override void        OnNavigationChange()
        {
            // Holds the current value despite its name. For example, a false-to-true transition
            // forwards to the base and stores true, while a repeated true returns early.
            bool wasInteractable = IsInteractable;

            if (_wasInteractable == wasInteractable)
            {
                return;
            }

            _wasInteractable = wasInteractable;
            base.OnNavigationChange();
        }

        private void                CheckChanges()
        {
            _isNavigate.SafeSetValue(_isSelected);
            _isSubmit.SafeSetValue(_isSubmitDown);
            _isCancel.SafeSetValue(_isCancelDown);
        }

        private bool                Execute<T>(NavigationContext context, ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
        {
            // Uses _target with no fallback, so the context receives whatever SafeGetOrDefault
            // yields, including null.
            return Execute(context, _target.SafeGetOrDefault(), functor);
        }

        private bool                Execute<T>(NavigationContext context, GameObject target, ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
        {
            return context.Execute(target, functor);
        }
    }
}
