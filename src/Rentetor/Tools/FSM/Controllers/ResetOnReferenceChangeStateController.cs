/*
 * Resets a list of references whenever one watched reference changes, and optionally also at the
 * state lifecycle steps chosen by its four flags. The change listener is attached and detached
 * through the state controller's AdditionalRegister hook, which hands the same cached callback to
 * both calls.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Rentetor.Tools.References;

namespace Rentetor.Tools.FSM.Controllers
{
    [AddComponentMenu("Rentetor/FSM/ResetOnReferenceChangeStateController")]
    public class ResetOnReferenceChangeStateController : StateController
    {
        [SerializeField] private Rentetor.Tools.References.Reference _reference;

        [SerializeField] private bool _resetOnPrepare;
        [SerializeField] private bool _resetOnActivate;
        [SerializeField] private bool _resetOnDeactivate;
        [SerializeField] private bool _resetOnCleanup;

        [SerializeField] private List<Rentetor.Tools.References.Reference> _toReset;

        private Action _onChangeCallback;
        /// <summary>
        /// Built lazily once, so the same delegate instance is passed when listening and when
        /// stopping.
        /// </summary>
        private Action OnChangeCallback => _onChangeCallback ??= OnChange;

        #region StateController
        protected override void Prepare()
        {
            // Base preparation runs before the flag check, so it happens whether or not a reset
            // follows.
            base.Prepare();
            if (!_resetOnPrepare) return;
            ResetReferences();
        }
        protected override void Activate()
        {
            if (!_resetOnActivate) return;
            ResetReferences();
        }
        protected override void AdditionalRegister(bool toggle)
        {
            _reference.Listen(this, OnChangeCallback, toggle);
        }
        protected override void Deactivate()
        {
            if (!_resetOnDeactivate) return;
            ResetReferences();
        }
        protected override void CleanUp()
        {
            if (!_resetOnCleanup) return;
            ResetReferences();
        }
        #endregion

        private void OnChange()
        {
            ResetReferences();
        }

        private void ResetReferences()
        {
            // Entries for which Safe returns null are skipped instead of being reset.
            foreach (Rentetor.Tools.References.Reference reference in _toReset)
                reference.Safe()?.Reset();
        }
    }
}
