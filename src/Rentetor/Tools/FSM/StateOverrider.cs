/*
 * Component that can switch a state into and out of its override. It registers from Awake to
 * OnDestroy and, when it has its own override state, installs it on the state on registration. The
 * state enables it while active and keeps it enabled while overridden so it can switch back, so
 * Update and UpdateOverrider run only then; subclasses call SetOverridden or ToggleOverridden.
 */
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/StateOverrider")]
    public class StateOverrider : MonoBehaviour
    {
        [SerializeField] State _state = default;
        [SerializeField] State _overrideState = default;

        private void Awake() => Register(true);
        private void OnEnable() => AdditionalRegister(true);
        private void OnDisable() => AdditionalRegister(false);
        private void OnDestroy() => Register(false);

        private void Register(bool toggle)
        {
            // Installed only when registering and only when set; unregistering leaves the state's
            // override state unchanged.
            if (toggle && _overrideState.IsNotNull())
            {
                _state.SetOverrideState(_overrideState);
            }
            _state.RegisterOverrider(this, toggle);
        }

        protected void Update() => UpdateOverrider();
        internal void OnStateActivated()
        {
            enabled = true;
        }
        internal void OnStateDeactivated()
        {
            enabled = false;
        }

        protected void SetOverridden(bool toggle) => _state.SetOverriden(toggle);
        protected void ToggleOverridden() => _state.ToggleOverridden();

        protected virtual void AdditionalRegister( bool toggle ) { }
        protected virtual void UpdateOverrider() { }
    }
}
