/*
 * Forces a CanvasFade into a configured state, FadeOut by default, while a bool source says to
 * hide. It does this by registering itself as an overriding component only while hiding applies.
 * Changes to the source, enable, disable and destroy all re-evaluate Hide() and add or remove the
 * registration. Each registration change makes the CanvasFade re-check its state.
 */
using System;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using Values;


namespace Rentetor.Tools.GUI
{
    public class CanvasFadeHideComponent : CanvasFadeComponent, ICanvasFadeOverrideState
    {
        [SerializeField] private CanvasFade.EState _state = CanvasFade.EState.FadeOut;

        [SerializeField] private CanvasFade _canvasFade;
        [SerializeField] private BoolTargetGetter _hide;
        [SerializeField] private FloatValueRef _hideProgress;

        private Action<bool> _onHideChangeCallback;
        /// <summary>
        /// Kept out of serialization, so it reflects only the fade this instance registered with at
        /// runtime.
        /// </summary>
        [NonSerialized] private CanvasFade _registered;

        private Action<bool> OnHideChangeCallback => _onHideChangeCallback ??= _ => OnHideChange();

        public bool TryOverride(CanvasFade canvasFade, float progression, ref SOverrideValue<CanvasFade.EState> state)
        {
            // Progression is ignored; only the state is overridden while hiding.
            if (!Hide()) return false;

            state.SetOverride(_state);
            return true;
        }

        protected override void UpdateFade(CanvasFade canvasFade, CanvasFade.EState state, float progress)
        {
        }

        private void Awake()
        {
            // Subscribed from Awake until OnDestroy, so source changes are tracked even while this
            // component is disabled.
            Register(true);
        }

        private void OnEnable()
        {
            OnHideChange();
        }

        private void OnDisable()
        {
            OnHideChange();
        }

        private void OnDestroy()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            _hide.Register(this, OnHideChangeCallback, toggle);
            OnHideChange();
        }

        private void RegisterFade(bool register)
        {
            // Unregistering also covers a cleared _canvasFade, so a stale registration never keeps
            // overriding.
            if (!register || _canvasFade.IsNull())
            {
                _registered.Safe()?.RegisterComponent(this, false);
                _registered = null;
                return;
            }

            if (_registered == _canvasFade) return;

            // When the target fade changes, the old fade is released before the new one is joined.
            _registered.Safe()?.RegisterComponent(this, false);
            _registered = _canvasFade;
            _registered.RegisterComponent(this, true);
        }

        private void OnHideChange()
        {
            RegisterFade(Hide());
        }

        private bool Hide()
        {
            // Inside OnDisable, enabled is already false, so disabling this component drops the
            // override.
            return enabled && this.SafeGetGameobjectActiveSelf() && _hide.SafeGetValue(false);
        }
    }
}
