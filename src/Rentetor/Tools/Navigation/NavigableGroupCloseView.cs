/*
 * Drives a bool target that says whether the configured close input would currently close the
 * navigable this listener tracks. The outer component feeds the nested view three inputs: the
 * tracked navigable through UpdateTarget, the InputAction through the registered getter, and the
 * NavigationContext on listener enable and disable. The view re-evaluates whenever one of these
 * changes and on every stack push, pop or input-field change. Evaluation finds which listener owns
 * the input in the context and compares its position against the tracked navigable in the context
 * stack.
 */
namespace Rentetor.Tools.Navigation
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.InputSystem;
    using Rentetor.Tools.ValueTarget;
    using Rentetor.Tools.PropertyDriver;

    public class NavigableGroupCloseView : ANavigableListener
    {
        [SerializeField] protected InputActionTargetGetter _input;
        [SerializeField] private NavigableGroupView _view;
        /// <summary>
        /// Remembers what was registered so a later SafeRegister call with toggle false can
        /// unregister the same getter.
        /// </summary>
        private InputActionTargetGetter             _registeredCloseAction;
        private System.Action<InputAction>          _onInputChangeCallback;

        private System.Action<InputAction>          OnInputChangeCallback => _onInputChangeCallback ?? (_onInputChangeCallback = OnInputChange);

        protected override void AdditionalRegister(bool toggle)
        {
            base.AdditionalRegister(toggle);
            _input.SafeRegister(ref _registeredCloseAction, this, OnInputChangeCallback, toggle);
            // The current action is pushed into the view even when unregistering, so the view
            // never keeps a stale action.
            OnInputChange(_input.SafeGetValue());
        }

        protected override void UpdateTarget(ANavigable value)
        {
            base.UpdateTarget(value);
            _view?.SetNavigable(value);
        }

        protected override void OnListenerEnable(NavigationContext context)
        {
            // Order matters: the view receives the context before the context registers it as a
            // view. Disabling reverses the steps.
            _view.RegisterContext(context);
            context?.RegisterView(_view);
        }

        protected override void OnListenerDisable(NavigationContext context)
        {
            context?.UnRegisterView(_view);
            _view.UnRegisterContext(context);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            _view?.FillDrivenProperty(tracked);
        }

        private void                                OnInputGetterChange()
        {
            // Registration stays on only while the component can execute and is active, so a
            // getter change while inactive just refreshes the view.
            _input.SafeRegister(ref _registeredCloseAction, this, OnInputChangeCallback, this.SafeCanExecute() && IsActive());
            OnInputChange(_input.SafeGetValue());
        }

        private void OnInputChange(InputAction input)
        {
            _view?.SetInput(input);
        }

        [System.Serializable]
        private class NavigableGroupView : INavigationView, INavigableGroupPush, INavigableGroupPop, INavigationInputFieldChange
        {
            [SerializeField] private BoolTarget _canClose;
            private InputAction                 _input;
            private NavigationContext           _context;
            private INavigable                  _navigable;

            /// <summary>
            /// Unchanged values return early, so repeated updates do not recompute the close state.
            /// </summary>
            public void SetNavigable(INavigable navigable)
            {
                if (_navigable == navigable)
                {
                    return;
                }

                _navigable = navigable;
                UpdateClose();
            }

            public void SetInput(InputAction action)
            {
                if (_input == action)
                {
                    return;
                }

                _input = action;
                UpdateClose();
            }

            public void RegisterContext(NavigationContext context)
            {
                _context = context;
                UpdateClose();
            }

            public void OnPop(NavigationContext context)
            {
                UpdateClose();
            }

            public void OnPush(NavigationContext context)
            {
                UpdateClose();
            }

            public void OnInputFieldChange(NavigationContext context)
            {
                UpdateClose();
            }

            public void UnRegisterContext(NavigationContext context)
            {
                // Dropping the context forces the close state to false directly rather than
                // re-evaluating.
                _context = null;
                UpdateCloseTarget(false);
            }

            public void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
            {
                tracked.Add(_canClose.GetDrivenPropertySetValue());
            }

            private void                                UpdateCloseTarget(bool toggle)
            {
                _canClose.SafeSetValue(toggle);
            }

            private void                                UpdateClose()
            {
                UpdateCloseTarget(TryGetCancel());
            }
            
            /// <summary>
            /// Returns false when there is no context, no input, or no listener registered for the
            /// input in the context.
            /// </summary>
            private bool                                TryGetCancel()
            {
                if (_context == null)
                {
                    return false;
                }

                if (_input == null)
                {
                    return false;
                }

                if (_context.TryGetListener(_input, out INavigableInputListener listener) == false)
                {
                    return false;
                }

                // The stack list is borrowed through PoolStack for the duration of the using block
                // only.
                using (_context.PoolStack(out List<INavigable> stack))
                {
                    int index = stack.IndexOf(_navigable);

                    // The tracked navigable must be on the stack for the input to close it.
                    if (index < 0)
                    {
                        return false;
                    }

                    if (listener is INavigable navigable)
                    {
                        // A listener that is itself a navigable closes the tracked one if they
                        // match, or if the tracked one sits at or above it. For example, with
                        // stack [A, B, C] and tracked B at index 1, listener A at index 0 gives
                        // true and listener C at index 2 gives false. A listener not on the stack
                        // gets index -1, so the result is true.
                        if (navigable.Match(_navigable) == true)
                        {
                            return true;
                        }

                        int groupIndex = stack.IndexOf(navigable);
                        return index >= groupIndex;
                    }

                    if (listener is INavigableListener listenerList)
                    {
                        // Scans from the top of the stack down to the tracked navigable's index
                        // inclusive. For example, with [A, B, C] and tracked B, it checks C and
                        // then B, and returns true at the first entry the listener listens to.
                        for (int i = stack.Count - 1; i >= index; i--)
                        {
                            INavigable value = stack[i];

                            if (listenerList.IsListening(value))
                            {
                               return true;
                            }
                        }
                    }

                    return false;
                }
            }
        }
    }
}
