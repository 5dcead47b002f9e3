/*
 * Resets a list of References when the navigable it targets receives a cancel or pop while its
 * context is active. The component registers itself as an INavigationView on the current target,
 * and _registered tracks that target so a target change moves the registration.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using Rentetor.Tools.GUI;
using Rentetor.Tools.References;
using NaughtyAttributes;

namespace Rentetor.Tools.Navigation {
    internal class ResetReferenceOnNavigableClose : NavigableTarget, INavigationView, INavigableCancel, INavigableGroupPop {
        [SerializeField]
        private List<Reference> _references;

        private ANavigable _registered;

        protected override void AdditionalRegister(bool toggle) {
            base.AdditionalRegister(toggle);

            GetValue().SafeRegister<ANavigable, INavigationView>(this, toggle, ref _registered);
        }

        protected override void UpdateTarget(ANavigable value) {
            value.SafeRegister<ANavigable, INavigationView>(this, IsActive(), ref _registered);
        }

        public void OnCancel(NavigationContext context) {
            TryResetReferences(context);
        }

        public void OnPop(NavigationContext context) {
            TryResetReferences(context);
        }

        private void TryResetReferences(NavigationContext context) {
            if(!context.IsActive) {
                return;
            }

            foreach(var reference in _references) {
                // Entries for which Safe() returns null are skipped.
                reference.Safe()?.Reset();
            }
        }
    }
}
