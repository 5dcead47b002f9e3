/*
 * A ScriptableObject state of the finite state machine that fans lifecycle events out to the
 * controller, activator and overrider components registered on it at runtime. Activate either
 * activates every controller at once or, for a sub-state-machine state, activates only the
 * controllers flagged for it, starts the sub FSM at its entry state and finishes activation when
 * that FSM raises onExit. An overridable state can hand control to its override state and take it
 * back, deactivating one and activating the other. The runtime lists and flags are NonSerialized,
 * so they are not saved into the asset.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sirenix.OdinInspector;
using UnityEngine;
namespace Rentetor.Tools.FSM
{
    internal class State : RentetorScriptableObject
    {
        /// <summary>
        /// A flag set; Is tests it with HasFlag, so one state may carry several types.
        /// </summary>
        [SerializeField] private EStateType _type;
        [SerializeField] private FiniteStateMachine _subFSM;
        [SerializeField] private State _subFsmEntryState;
        /// <summary>
        /// Overriding needs both this flag and an assigned _overrideState; SetOverriden refuses
        /// otherwise.
        /// </summary>
        [SerializeField] private bool _overridable;
        [SerializeField] private State _overrideState;
        [SerializeField] private FsmCondition[] _conditions;

        [System.NonSerialized] private List<StateController> _controllers = default;
        [System.NonSerialized] private bool _canBeActivated = false;
        [System.NonSerialized] private List<StateActivator> _activators = default;
        [System.NonSerialized] private List<StateOverrider> _overriders = default;
        [System.NonSerialized] private bool _overridden = false;
        [System.NonSerialized] private bool _active = false;
        /// <summary>
        /// True from the moment the sub FSM is started until its onExit or an interrupt; while set,
        /// Activate refuses to run and IsActive still counts the state as active.
        /// </summary>
        [System.NonSerialized] private bool _busy = false;

        /// <summary>
        /// Lists are created on first use with capacity 10, so components may register before
        /// anything else touches the state.
        /// </summary>
        private List<StateController> Controllers => _controllers ??= new List<StateController>(10);
        private List<StateActivator> Activators => _activators ??= new List<StateActivator>(10);
        private List<StateOverrider> Overriders => _overriders ??= new List<StateOverrider>(10);

        private bool ShowSubFSM => Is(EStateType.SubStateMachine);
        private bool ShowOverrideState => _overridable;

        internal bool DebugBreak { get; set; }

        internal bool TryGetController<T>(out T controller) where T : StateController => _controllers.TryGet(out controller);
        internal void FillControllers<T>(List<T> controllers) where T : StateController => _controllers.FillCast(controllers);
        internal void Activate()
        {
            // A state still waiting on its sub FSM cannot be activated again; the call logs an
            // error and returns.
            if (_busy)
            {
                Debug.LogError($"Tried to Activate <color=blue>{this}</color> but still busy with <color=red>{_subFSM}</color> !!", this);
                return;
            }
            if(DebugBreak)
            {
                Debug.Log($"<b><color=red>DEBUG BREAK</color></b> <color=blue>{this}</color>", this );
                Debug.DebugBreak();
            }
            // Each activation starts non-overridden, and overriders are enabled first so they can
            // watch for an override even while a sub FSM runs; PerformActivate enables them again,
            // which only sets enabled once more.
            _overridden = false;
            ActivateOverriders();
            if (Is(EStateType.SubStateMachine) && _subFSM != null)
            {
                PerformActivateBeforeSubFSM();
                Debug.Log($"<color=blue>{this}</color> started sub FSM : <color=green>{_subFSM}</color>", this);
                // Busy is set and onExit subscribed before Init and Request, so an exit raised
                // during those calls still reaches OnSubFsmExit.
                _busy = true;
                _subFSM.onExit += OnSubFsmExit;
                _subFSM.Init();
                _subFSM.Request(_subFsmEntryState);
                return;
            }
            PerformActivate();
        }

        /// <summary>
        /// Ends the sub FSM wait: clears busy, unsubscribes, and activates the controllers that
        /// were left for after the sub FSM.
        /// </summary>
        private void OnSubFsmExit()
        {
            Debug.Log($"<color=blue>{this}</color> EXIT sub FSM: <color=green>{_subFSM}</color>", this);
            _busy = false;
            _subFSM.onExit -= OnSubFsmExit;
            PerformActivateAfterSubFSM();
        }

        internal void Deactivate()
        {
            // The error is only logged; controllers and overriders are deactivated regardless.
            if (_busy)
            {
                Debug.LogError($"Tried to Deactivate <color=blue>{this}</color> but still busy with <color=green>{_subFSM}</color>!!", this);
            }
            _active = false;
            foreach (var controller in Controllers)
            {
                controller.OnStateDeactivated();
            }
            foreach (var overrider in Overriders)
            {
                overrider.OnStateDeactivated();
            }
        }

        /// <summary>
        /// Only controllers receive the prepare call.
        /// </summary>
        internal void Prepare()
        {
            foreach (var controller in Controllers)
            {
                controller.OnStatePrepare();
            }
        }

        internal void CleanUp()
        {
            if (_busy)
            {
                Debug.LogError($"Tried to Clean Up <color=blue>{this}</color> but still busy with <color=green>{_subFSM}</color> !!", this);
            }
            _active = false;
            foreach (var controller in Controllers)
            {
                controller.OnStateCleanUp();
            }

            // After the controllers are cleaned up, a sub FSM still running is force-quit.
            if (Is(EStateType.SubStateMachine) && _subFSM != null)
            {
                InterruptSubFSM();
            }
        }

        internal void SetCanBeActivated(bool canBeActivated)
        {
            // The flag is kept so activators that register later can be told straight away.
            _canBeActivated = canBeActivated;

            foreach (var activator in Activators)
            {
                activator.SetCanBeActivated(canBeActivated);
            }
        }

        /// <summary>
        /// A newly added controller is synced at once: activated if the state counts as active,
        /// including while waiting on a sub FSM, otherwise deactivated. On removal it is
        /// deactivated only if the state is active.
        /// </summary>
        internal void RegisterController(StateController controller, bool toggle)
        {
            if (toggle)
            {
                Controllers.Add(controller);
                if (IsActive())
                {
                    controller.OnStateActivated();
                }
                else
                {
                    controller.OnStateDeactivated();
                }
            }
            else
            {
                if (IsActive())
                {
                    controller.OnStateDeactivated();
                }
                Controllers.Remove(controller);
            }
        }
        /// <summary>
        /// On add, an activator is told only when activation is currently allowed; on removal, it
        /// is told false only if it had been told true.
        /// </summary>
        internal void RegisterActivator(StateActivator activator, bool toggle)
        {
            if (toggle)
            {
                Activators.Add(activator);
                if (_canBeActivated)
                {
                    activator.SetCanBeActivated(true);
                }
            }
            else
            {
                if (_canBeActivated)
                {
                    activator.SetCanBeActivated(false);
                }
                Activators.Remove(activator);
            }
        }
        /// <summary>
        /// A new overrider is enabled or disabled to match the state; removal sends no call.
        /// </summary>
        internal void RegisterOverrider(StateOverrider overrider, bool toggle)
        {
            if (toggle)
            {
                Overriders.Add(overrider);
                if (IsActive())
                {
                    overrider.OnStateActivated();
                }
                else
                {
                    overrider.OnStateDeactivated();
                }
            }
            else
            {
                Overriders.Remove(overrider);
            }
        }

        /// <summary>
        /// Uses Unity's object-to-bool conversion, so a destroyed or missing override state reads
        /// as not overridden.
        /// </summary>
        internal bool GetOverriden() => _overridable && _overrideState && _overridden;
        internal void SetOverriden(bool toggle)
        {
            // Setting the current value again is a no-op, before any overridable check.
            if (_overridden == toggle)
                return;

            if (!_overridable || _overrideState == null)
            {
                Debug.LogError($"<color=blue>{this}</color> had a request to override but it is not overridable !", this);
                return;
            }

            _overridden = toggle;
            // Entering the override stops this state, starts the override state, then re-enables
            // this state's overriders, which Deactivate had just disabled, so they keep updating
            // and can switch back.
            if (toggle)
            {

                //enter override
                InterruptSubFSM();
                Deactivate();
                _overrideState.Activate();
                ActivateOverriders();
            }
            else
            {
                //quit override
                _overrideState.InterruptSubFSM();
                _overrideState.Deactivate();
                Activate();
            }
        }
        internal void SetOverrideState(State overrideState)
        {
            // Pointing a state at itself is treated as clearing the override state.
            if (overrideState == this)
            {
                overrideState = null;
            }

            if (_overrideState == overrideState)
                return;

            if (!_overridable)
            {
                Debug.LogError( $"<color=blue>{this}</color> you can't set OverrideState on a state that aren't overridable !", this);
                return;
            }

            // While not overridden the new state is only stored and used on the next
            // SetOverriden(true).
            if (!_overridden)
            {
                //replace next time overriden will be set
                _overrideState = overrideState;
                return;
            }

            //we are currently overriden so we need to deactivate/activate properly
            //on deactivate override
            if (_overrideState.IsNull())
            {
                InterruptSubFSM();
                Deactivate();
            }
            else
            {
                _overrideState.InterruptSubFSM();
                _overrideState.Deactivate();
            }


            _overrideState = overrideState;
            //on activate override
            if (_overrideState.IsNull())
            {
                Activate();
                return;
            }
            _overrideState.Activate();
            ActivateOverriders();
        }

        internal void ToggleOverridden() => SetOverriden(!_overridden);

        internal bool Is(EStateType type) => _type.HasFlag(type);

        internal bool IsValid()
        {
            // A null or empty condition array counts as valid; otherwise every condition must be
            // valid.
            if (System.ArrayExtensions.IsNullOrEmpty(_conditions))
                return true;

            foreach (var condition in _conditions)
            {
                if (!condition.IsValid())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The regex is greedy and removes everything up to the last "State " in the asset name, so
        /// "Game State Menu" becomes "Menu" and "MyState State Intro" becomes "Intro".
        /// </summary>
        public override string ToString()
        {
            if (name.IsNullOrEmpty())
                return name;

            return Regex.Replace(name, "^.*State ", string.Empty);
        }

        /// <summary>
        /// Appends this state's conditions to the caller's list, skipping nulls and entries already
        /// present.
        /// </summary>
        public void FillConditions(List<FsmCondition> conditions)=>conditions.AddRangeNotNullNoDuplicate(_conditions);

        public bool HasCondition(FsmCondition condition)=>!System.ArrayExtensions.IsNullOrEmpty(_conditions) && _conditions.Contains(condition);

        private List<State> GetSubFsmStates() => _subFSM?.States;

        #region Private

        /// <summary>
        /// Only controllers flagged ActivateDuringSubFSM are activated here; _active stays false,
        /// though IsActive reports true through _busy.
        /// </summary>
        private void PerformActivateBeforeSubFSM()
        {
            Debug.Log( $"<color=blue>{this}</color> partial activation before sub fsm start", this );
            foreach (var controller in Controllers)
            {
                if (!controller.ActivateDuringSubFSM) continue;
                controller.OnStateActivated();
            }
        }

        /// <summary>
        /// Activates the controllers skipped at sub FSM start, so with the earlier pass each
        /// controller is activated once; only now is _active set and onActivation raised.
        /// </summary>
        private void PerformActivateAfterSubFSM()
        {
            Debug.Log( $"<color=blue>{this}</color> partial activation after sub fsm exit", this );
            _active = true;
            using (var poolled = PoolableList<StateController>.Pool(Controllers))
            {
                foreach (var controller in poolled.List)
                {
                    if (controller.ActivateDuringSubFSM) continue;
                    controller.OnStateActivated();
                }
            }
            ActivateOverriders();
            onActivation?.Invoke();
        }

        /// <summary>
        /// Plain activation: every registered controller is activated, then overriders, then
        /// onActivation.
        /// </summary>
        private void PerformActivate()
        {
            Debug.Log($"<color=blue>{this}</color> activation", this);

            _active = true;
            using (var poolled = PoolableList<StateController>.Pool(Controllers))
            {
                foreach (var controller in poolled.List)
                {
                    controller.OnStateActivated();
                }
            }
            ActivateOverriders();
            onActivation?.Invoke();
        }


        private void ActivateOverriders()
        {
            foreach (var overrider in Overriders)
            {
                overrider.OnStateActivated();
            }
        }

        /// <summary>
        /// Does nothing unless a sub FSM run is pending; onExit is unsubscribed before ForceQuit,
        /// so an exit raised by the forced quit does not run PerformActivateAfterSubFSM.
        /// </summary>
        private void InterruptSubFSM()
        {
            if (!_busy || _subFSM == null)
                return;
            Debug.Log($"<color=blue>{this}</color> interruped subFSM <color=green>{_subFSM}</color>", this);
            _busy = false;
            _subFSM.onExit -= OnSubFsmExit;
            _subFSM.ForceQuit();
        }

        private bool IsActive()
        {
            // A state waiting on its sub FSM counts as active.
            return _active || (_busy && _subFSM.IsNotNull());
        }
        #endregion

        #region Actions
        /// <summary>
        /// Raised only after full activation, never at sub FSM start.
        /// </summary>
        internal System.Action onActivation;
        #endregion
    }
}
