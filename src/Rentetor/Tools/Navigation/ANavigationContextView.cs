/*
 * Base view that attaches to one navigation context at a time, chosen from the contexts the
 * manager hands it that TryViewContext accepts. Accepted contexts are kept in order and the first
 * is viewed; when the viewed one is unregistered, the view moves to the new first entry. Switching
 * unregisters the view from the old context, registers it on the new one and calls
 * OnContextChange.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public abstract class ANavigationContextView : UIBehaviour, INavigationContextView
    {
        [SerializeField] NavigationManager _manager;

        private NavigationContext _context;
        private List<NavigationContext> _contexts;

        protected abstract bool TryViewContext(NavigationContext context);

        private List<NavigationContext> Contexts => _contexts ?? (_contexts = new());
        public NavigationContext Context { get => _context; protected set => _context = value; }

        protected virtual void OnContextChange(NavigationContext context){}

        public void RegisterContext(NavigationContext context)
        {
            // Rejected contexts are not stored; an accepted one becomes current only if none is
            // viewed yet, and Add does not check for duplicates.
            if (!TryViewContext(context))
                return;

            Contexts.Add(context);
            if(Context != null)
                return;

            UpdateContext();
        }

        public void UnRegisterContext(NavigationContext context)
        {
            _contexts?.Remove(context);
            // Only losing the viewed context triggers a switch to the first remaining one.
            if (Context != context)
                return;

            UpdateContext();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Called before UpdateContext because ChangeContext returns early when the context is
            // unchanged, so subclasses are refreshed on every enable.
            OnContextChange(Context);

            UpdateContext();
            Register(true);
        }

        protected override void OnDisable()
        {
            Register(false);
            base.OnDisable();
        }

        void Register(bool toggle)
        {
            _manager.Safe()?.Register(this, toggle);
        }

        void UpdateContext()
        {
            ChangeContext(_contexts.First());
        }

        void ChangeContext(NavigationContext context)
        {
            if (Context == context)
                return;

            Context?.UnRegisterView(this);
            Context = context;
            Context?.RegisterView(this);

            OnContextChange(context);
        }
    }
}
