/*
 * Follows one target navigable across navigation contexts and is enabled for at most one context
 * at a time. Three configurable conditions are tracked: target missing, target on the context
 * stack, and target selected. SetState moves the listener to a context when a condition turns true
 * there, and switches it off once no valid condition remains for the current context. Navigation
 * callbacks, contexts handed in by the manager and target changes pass through SetState into
 * RegisterContext, which calls the subclass's OnListenerEnable and OnListenerDisable.
 */
using System.Collections.Generic;
using Rentetor.Attributes;
using Rentetor.Attributes.Drawers;
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.Navigation
{
    public abstract class ANavigableListener : NavigableTarget,
        INavigationContextView,
        INavigableSelect, INavigableDeselect,
        INavigableResume, INavigableSuspend,
        INavigableGroupPush, INavigableGroupPop,
        INavigableListener
    {
        [SerializeField] NavigationManager _manager;

        /// <summary>
        /// Each state's listen flag is set in the inspector; only the missing-target condition is
        /// off by default.
        /// </summary>
        [SerializeField] SState _listenNoNavigable = new() { listen = false };
        [SerializeField] SState _listenSelect = new() { listen = true };
        [SerializeField] SState _listenPush = new() { listen = true };

        /// <summary>
        /// Navigable this listener is registered on as a view, kept so the registration can follow
        /// target changes.
        /// </summary>
        private ANavigable _registered;

        /// <summary>
        /// Known contexts; the current one is moved to the end, so UpdateTarget's backward scan
        /// checks it first.
        /// </summary>
        private List<NavigationContext> _contexts;
        private NavigationContext _context;

        protected abstract void OnListenerEnable(NavigationContext context);
        protected abstract void OnListenerDisable(NavigationContext context);

        private List<NavigationContext> Contexts => _contexts ?? (_contexts = new());
        protected NavigationContext Context { get => _context; private set => _context = value; }

        protected override void OnEnable()
        {
            // Runtime flags are cleared and the subclass is told to disable for whatever Context
            // still holds, which may be null.
            _listenNoNavigable.Reset();
            _listenSelect.Reset();
            _listenPush.Reset();
            OnListenerDisable(Context);
            base.OnEnable();
        }

        protected override void AdditionalRegister(bool toggle)
        {
            base.AdditionalRegister(toggle);
            GetValue().SafeRegister<ANavigable, INavigationView>(this, toggle, ref _registered);

            // Manager registration is skipped when SafeCanExecute is false.
            if (!this.SafeCanExecute())
                return;

            _manager.Register(this, toggle);
        }

        protected override void UpdateTarget(ANavigable value)
        {
            // Update
            var isActive = IsActive();
            // Moves the view registration to the new target, or removes it while inactive.
            value.SafeRegister<ANavigable, INavigationView>(this, isActive, ref _registered);

            var isNoNavigate = CheckNoNavigate(value);

            // Scans the newest contexts first; the first active one meeting any condition receives
            // all three states and ends the method.
            for (var i = _contexts.SafeCount() - 1; i >= 0; i--)
            {
                var context = _contexts[i];

                if (!context.IsActive)
                    continue;

                var isPush = CheckPush(context, value);
                var isSelect = CheckSelect(context, value);

                if (isNoNavigate || isPush || isSelect)
                {
                    SetState(context, ref _listenNoNavigable, isNoNavigate);
                    SetState(context, ref _listenPush, isPush);
                    SetState(context, ref _listenSelect, isSelect);

                    return;
                }
            }

            // No context matched: only the missing-target state is updated on the current context,
            // and push and select are switched off.
            SetState(_context, ref _listenNoNavigable, isNoNavigate);
            SetState(_context, ref _listenPush, false);
            SetState(_context, ref _listenSelect, false);
        }

        public void RegisterContext(NavigationContext context)
        {
            // Contexts driven by an INavigableIgnoreListener controller are ignored.
            if(context?.Controller is INavigableIgnoreListener)
                return;

            // Stored once even if registered again; the three conditions are then evaluated for
            // it.
            Contexts.AddNotNullNoDuplicate(context);

            var navigable = GetValue();
            SetState(context, ref _listenNoNavigable, CheckNoNavigate(navigable));
            SetState(context, ref _listenPush, CheckPush(context, navigable));
            SetState(context, ref _listenSelect, CheckSelect(context, navigable));
        }

        public void UnRegisterContext(NavigationContext context)
        {
            // Switching states off only matters for the current context, since SetState ignores
            // false for other contexts.
            _contexts?.Remove(context);
            SetState(context, ref _listenNoNavigable, false);
            SetState(context, ref _listenPush, false);
            SetState(context, ref _listenSelect, false);
        }

        public void OnSelect(NavigationContext context) => SetState(context, ref _listenSelect, CheckSelect(context, GetValue()));
        public void OnDeselect(NavigationContext context) => SetState(context, ref _listenSelect, false);

        public void OnPush(NavigationContext context) => SetState(context, ref _listenPush, CheckPush(context, GetValue()));
        public void OnPop(NavigationContext context) => SetState(context, ref _listenPush, false);

        public void OnSuspend(NavigationContext context)
        {
            SetState(context, ref _listenPush, false);
            SetState(context, ref _listenSelect, false);
        }

        public void OnResume(NavigationContext context)
        {
            var navigable = GetValue();
            SetState(context, ref _listenPush, CheckPush(context, navigable));
            SetState(context, ref _listenSelect, CheckSelect(context, navigable));
        }

        public bool IsListening(INavigable navigable) => navigable.Match(GetValue());

        /// <summary>
        /// The missing-target condition needs its flag and a null target; the other two also need
        /// an active target.
        /// </summary>
        bool CheckNoNavigate(ANavigable navigable) => _listenNoNavigable.listen && navigable.IsNull();
        bool CheckSelect(NavigationContext context, ANavigable navigable) => _listenSelect.listen && navigable.SafeIsActive() && context.MatchSelected(navigable);
        bool CheckPush(NavigationContext context, ANavigable navigable) => _listenPush.listen && navigable.SafeIsActive() && context.StackContains(navigable);

        void SetState(NavigationContext context, ref SState state, bool value)
        {
            // States switched off in the inspector never change.
            if (!state.listen)
                return;

            // For a context other than the current one, only true counts: the push and select
            // flags are reset, this state is set and the listener moves to that context. False is
            // ignored.
            if (_context != context)
            {
                if(value)
                {
                    _listenPush.isActive = false;
                    _listenSelect.isActive = false;

                    state.isActive = value;
                    RegisterContext(context, value);
                }

                return;
            }

            if (state.isActive == value)
                return;

            // The listener toggles only when the combined validity of all three states flips.
            // Example: with push valid, select turning true keeps the result true, so nothing is
            // called; push turning false with nothing else valid flips it to false and disables
            // the context.
            var old = _listenSelect.IsValid || _listenPush.IsValid || _listenNoNavigable.IsValid;
            state.isActive = value;
            value = _listenSelect.IsValid || _listenPush.IsValid || _listenNoNavigable.IsValid;

            if (value == old)
                return;

            RegisterContext(context, value);
        }

        void RegisterContext(NavigationContext context, bool toggle)
        {
            // A null context is treated as switching off.
            toggle &= context != null;
            if (!toggle)
            {
                if (_context != null)
                {
                    // The current context is cleared before OnValueChanged, so that call sees
                    // none; the old context is disabled only if it left _context null.
                    context = _context;
                    _context = null;

                    OnValueChanged();
                    if (_context == null)
                        OnListenerDisable(context);
                }

                return;
            }

            // Switching disables the old context first and moves the new one to the end of the
            // list.
            if (_context != context)
            {
                if (_context != null)
                    OnListenerDisable(_context);

                _context = context;
                _contexts?.Remove(context);
                Contexts.Add(context);
            }

            // Runs even when the context was already current.
            OnListenerEnable(context);
        }

        [System.Serializable, DrawChildProperty(nameof(listen), true)]
        struct SState
        {
            [SerializeField] public bool listen;
            /// <summary>
            /// Runtime only: set by SetState and cleared by Reset.
            /// </summary>
            [System.NonSerialized] public bool isActive;

            public bool IsValid => listen && isActive;
            public void Reset() => isActive = false;
        }
    }
}
