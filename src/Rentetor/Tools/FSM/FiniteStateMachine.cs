/*
 * Runs a finite state machine kept as an asset, made of a list of states and the transitions
 * between them. A request is checked against the registered transition conditions and resolved to
 * the first matching transition. RunTransition then deactivates the old state and starts a
 * coroutine that prepares the target, yields the transition's own routine and finally sets the
 * target as the current state. While that coroutine runs the machine is blocked and refuses new
 * requests. After each change the machine recomputes which states may be activated next and then
 * calls its registered update callbacks. Static events report state and transition changes from
 * every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Extensions.StringExt;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.GUI;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rentetor.Tools.FSM
{
    [CreateAssetMenu(
        fileName = nameof(FiniteStateMachine),
        menuName = "Rentetor/FSM/"+nameof(FiniteStateMachine))]
    public class FiniteStateMachine : RentetorScriptableObject, ILockableUpdateable
    {
        #region Fields

        /// <summary>
        /// Authored in the inspector; only states in _states may be requested, and any other state
        /// makes Request and CanRequest throw.
        /// </summary>
        [SerializeField] private List<State> _states;
        [SerializeField] private List<Transition> _transitions;
        
        /// <summary>
        /// While a transition runs this still holds the old, already deactivated state until
        /// OnTransitionEnd cleans it up. It is null before the first state and after an Exit state.
        /// </summary>
        [NonSerialized] private State _currentState;
        /// <summary>
        /// Set by RunTransition and cleared by OnTransitionEnd or ForceQuit; Blocked is just a null
        /// test on it.
        /// </summary>
        [NonSerialized] private Transition _currentTransition;
        /// <summary>
        /// Set when an Exit state is reached and cleared once a later request or automatic
        /// transition passes the condition check.
        /// </summary>
        [NonSerialized] private State _latestExitState;
        
        /// <summary>
        /// Handle to the running transition coroutine. It is disposed before a new one starts and
        /// in ForceQuit.
        /// </summary>
        private WaitForRentetorCoroutine _currentTransitionRoutine;

        private Action _onFsmUpdateCallback;
        
        /// <summary>
        /// Filled by RegisterCondition; every entry must pass for any transition, checked in
        /// registration order.
        /// </summary>
        [NonSerialized] private List<ITransitionCondition> _transitionConditions;
        [NonSerialized] private bool _isInit;
        [NonSerialized] private bool _paused;

        /// <summary>
        /// Static, so subscribers receive activations, deactivations and transition events from
        /// every machine instance, not only this one.
        /// </summary>
        private static Action<State> _onStateActivated;
        private static Action<State> _onStateDeactivated;
        private static Action<Transition> _onTransitionStart;
        private static Action<Transition> _onTransitionEnd;
        /// <summary>
        /// onExit fires when an Exit state is reached; onTransition receives true before and false
        /// after each transition routine.
        /// </summary>
        internal Action onExit;
        internal Action<bool> onTransition;

        #endregion

        #region Properties
        
        /// <summary>
        /// Created lazily on first registration. CheckTransition reads the backing field, so with
        /// nothing registered it sees null and passes.
        /// </summary>
        private List<ITransitionCondition> TransitionConditions => _transitionConditions ??= new List<ITransitionCondition>();
        private bool Blocked => _currentTransition != null;
        
        internal List<State> States => _states;
        internal List<Transition> Transitions => _transitions;
        internal State CurrentState => _currentState;
        internal Transition CurrentTransition => _currentTransition;
        internal State LatestExitState => _latestExitState;
        /// <summary>
        /// The current state is paused or resumed only when one exists and no transition is
        /// running. A transition that ends while paused leaves its target registered but not
        /// activated; unpausing then activates it through ResumeState.
        /// </summary>
        internal bool Paused
        {
            get => _paused;
            set
            {
                if (_paused == value)
                    return;
                _paused = value;

                if (_currentState.IsNull() || _currentTransition.IsNotNull())
                    return;
                
                if (value)
                    PauseState(_currentState);
                else
                    ResumeState(_currentState);
            }
        }
        internal bool IsInit { get => _isInit; private set => _isInit = value; }
        /// <summary>
        /// True while the running transition targets an Exit state.
        /// </summary>
        internal bool IsExiting => _currentTransition.IsNotNull() 
            && _currentTransition.To.IsNotNull()
            && _currentTransition.To.Is(EStateType.Exit);
        /// <summary>
        /// False until the first transition completes, and false again after an Exit state is
        /// reached, because SetState never keeps an Exit state as current.
        /// </summary>
        public bool IsActive => _currentState.IsNotNull();

        #endregion

        #region PublicMethods
        
        /// <summary>
        /// Puts the machine in the initialised but inactive mode, so the recomputation offers only
        /// Entry states as legal. It is refused while a transition runs.
        /// </summary>
        internal void Init()
        {
            if (Blocked)
            {
                Debug.LogError($"{name} block transition {_currentTransition}",this);
                return;
            }
            _currentState = null;
            _currentTransition = null;
            IsInit = true;
            CallOnFsmUpdate();
        }
        
        /// <summary>
        /// Runs the same pause, membership and condition checks as Request without starting
        /// anything, and does not check Blocked. Once the conditions pass it clears
        /// _latestExitState, even when no transition then matches.
        /// </summary>
        internal bool CanRequest(State requestedState)
        {
            if (Paused)
                return false;
            if (!_states.Contains(requestedState))
                throw new ArgumentException($"{this} got a request for an external state : {requestedState}");
            if (!CheckTransition(_currentState, requestedState, out _))
                return false;
            _latestExitState = null;
            
            return TryGetTransition(_currentState, requestedState, out _);
        }
        /// <summary>
        /// Checks run in this order: pause, membership (which throws), blocked, registered
        /// conditions, transition lookup. Only a found transition starts, and it runs
        /// asynchronously after this returns true.
        /// </summary>
        internal bool Request(State requestedState)
        {
            if (Paused)
            {
                Debug.LogError($"{this} : {requestedState} was requested while {name} is Paused!",this);
                return false;
            }
            if (!_states.Contains(requestedState))
                throw new ArgumentException($"{this} got a request for an external state : {requestedState}");
            if (Blocked)
            {
                Debug.LogError($"{this} : {requestedState} was requested while {_currentTransition} is running !", this);
                return false;
            }
            // Only the first failing condition is reported.
            if (!CheckTransition(_currentState, requestedState, out var blockingCondition))
            {
                Debug.Log($"{this} cannot transition "+
                          $"from {_currentState.DebugColor(Color.green)} "+
                          $"to {requestedState.DebugColor(Color.yellow)} "+
                          $"because {blockingCondition.DebugColor(Color.red)} condition prevent it !",
                          blockingCondition as UnityEngine.Object ?? requestedState);
                return false;
            }
            // Once cleared, conditions that read LatestExitState stop matching for this machine.
            _latestExitState = null;
            
            if (TryGetTransition(_currentState,requestedState, out var transition))
            {
                RunTransition(transition);
                return true;
            }else
            {
                Debug.LogError($"{this} found no transition "+
                               $"from {_currentState.DebugColor(Color.green)} "+
                               $"to {requestedState.DebugColor(Color.yellow)} "+
                               $"because {blockingCondition.DebugColor(Color.red)} !",
                    requestedState);
            }
            
            return false;
        }
        /// <summary>
        /// Tears down whatever runs: it deactivates the current state, tries to finish a pending
        /// transition routine, then drops it and leaves the machine uninitialised.
        /// </summary>
        internal void ForceQuit()
        {
            if (_currentState != null)
            {
                DeactivateState(_currentState);
                _currentState = null;
            }

            if (!CoroutineHelper.IsNullOrStopped(_currentTransitionRoutine))
            {
                const float maxWaitTime = 2;
                // A true result is treated as the routine not having finished within maxWaitTime;
                // its remainder is then skipped by the dispose below.
                var moveNextTimeOccured = _currentTransitionRoutine.MoveNextTime(maxWaitTime);
                if (moveNextTimeOccured)
                    Debug.LogError($"[{name}] try to force quit but the transition routine " +
                                   $"{_currentTransitionRoutine} don't finished after " +
                                   $"waiting {maxWaitTime} seconds.\n" +
                                   $"Will skip the end of the routine.\n" +
                                   $"Maybe there is a Coroutine that can't move next Manually",this);
            }
            
            _currentTransitionRoutine = _currentTransitionRoutine.TryDispose();
            _currentTransition = null;
            _isInit = false;
            CallOnFsmUpdate();
        }
        
        /// <summary>
        /// Returns the first match in list order, so when two transitions connect the same pair,
        /// the earlier one always wins.
        /// </summary>
        internal bool TryGetTransition(State from, State to, out Transition transition)
        {
            foreach (var trans in _transitions)
            {
                if (trans.Match(from, to))
                {
                    transition = trans;
                    return true;
                }
            }
            transition = null;
            return false;
        }

        #endregion

        #region Update
        
        public override string ToString()
        {
            return name;
        }
        /// <summary>
        /// Uses delegate combination, so adding the same callback twice makes it run twice per
        /// update.
        /// </summary>
        internal void RegisterFsmUpdate(Action onUpdateCallback, bool toggle)
        {
            if (toggle)
                _onFsmUpdateCallback += onUpdateCallback;
            else
                _onFsmUpdateCallback -= onUpdateCallback;
        }

        /// <summary>
        /// Registering the same condition twice adds it twice, and each removal drops one copy.
        /// Legal states are recomputed afterwards either way.
        /// </summary>
        internal void RegisterCondition(ITransitionCondition condition, bool toggle)
        {
            if (toggle)
                TransitionConditions.Add(condition);
            else
                _transitionConditions?.Remove(condition);
            CallOnFsmUpdate();
        }
        
        /// <summary>
        /// Reports only the first condition that rejects the from/to pair. No conditions means the
        /// transition is allowed.
        /// </summary>
        internal bool CheckTransition(State from, State to, out ITransitionCondition invalidCondition)
        {
            invalidCondition = null;
            if (_transitionConditions.IsNullOrEmpty())
                return true;
            foreach (var condition in _transitionConditions)
            {
                if (!condition.Evaluate(from, to))
                {
                    invalidCondition = condition;
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Removing before adding means repeated calls with toggle true still leave a single
        /// subscription, and toggle false removes it.
        /// </summary>
        internal static void Listen(Action<State> onStateActivated, Action<State> onStateDeactivated,
            Action<Transition> onTransitionStart, Action<Transition> onTransitionEnd, bool toggle)
        {
            _onStateActivated -= onStateActivated;
            _onStateDeactivated -= onStateDeactivated;
            _onTransitionStart -= onTransitionStart;
            _onTransitionEnd -= onTransitionEnd;
            if (toggle)
            {
                _onStateActivated += onStateActivated;
                _onStateDeactivated += onStateDeactivated;
                _onTransitionStart += onTransitionStart;
                _onTransitionEnd += onTransitionEnd;
            }
        }
        
        #endregion
        #region Transition

        /// <summary>
        /// Setting _currentTransition first makes the machine Blocked for the whole run.
        /// </summary>
        private void RunTransition(Transition transition)
        {
            _currentTransition = transition;
            
            if (_currentState != null)
            {
                // Unsubscribed so that a late activation of the old state cannot trigger automatic
                // transitions from it.
                _currentState.onActivation -= OnStateActivated;
                DeactivateState(_currentState);
            }

            // Every transition target is made non-activatable, so no activator can request a state
            // while the transition runs.
            foreach (var trans in _transitions)
            {
                if (trans.To != null) trans.To.SetCanBeActivated(false);
            }
            
            Debug.Log($"<color=green>{this}</color> start transition <color=red>{_currentTransition}</color>",this);
            _currentTransitionRoutine = _currentTransitionRoutine.TryDispose();
            // The routine runs asynchronously; Request has already returned by the time the target
            // becomes current.
            _currentTransitionRoutine = CoroutineHelper.StartAndWait(RunTransitionRoutine(transition));
        }

        /// <summary>
        /// Sequence: onTransition(true), wait, OnTransitionStart prepares the target, the
        /// transition's own routine, OnTransitionEnd sets the target as state, wait, then
        /// onTransition(false).
        /// </summary>
        private IEnumerator RunTransitionRoutine(Transition transition)
        {
            Debug.Log($"<color=green>{this}</color> run transition <color=red>{transition}</color>",this);
            onTransition?.Invoke(true);
            yield return CoroutineHelper.EndOfRoutine;
            OnTransitionStart();
            yield return transition.Run();
            OnTransitionEnd();
            yield return CoroutineHelper.EndOfRoutine;
            onTransition?.Invoke(false);
        }

        #endregion
        #region StateChange

        private void SetState(State state)
        {
            _currentState = state;
            // Fires before the null and Exit checks, so listeners also see Exit states and null
            // reported as activated.
            _onStateActivated?.Invoke(_currentState);
            Debug.Log($"<color=green>{this}</color> new state : <color=blue>{state}</color>",this);
            // Clears every state's access. The next recomputation rebuilds it for the new state.
            RemoveAllAccesses();
            if (state.IsNull())
            {
                return;
            }
            if (state.Is(EStateType.Exit))
            {
                Debug.Log($"<color=green>{this}</color> : <color=blue>EXIT</color>",this);
                // On an Exit state the machine becomes inactive and uninitialised, and remembers
                // which exit was taken for later conditions.
                _latestExitState = _currentState;
                _currentState = null;
                _isInit = false;
                CallOnFsmUpdate();
                onExit?.Invoke();
                return;
            }
            // The machine waits for the state to report activation through onActivation, which
            // drives automatic transitions. The subscription is made even while paused, so a later
            // resume can complete it.
            state.onActivation += OnStateActivated;
            if (Paused)
                return;
            state.Activate();
        }
        
        /// <summary>
        /// Sub-state-machine states are left running when paused, and are not reactivated on
        /// resume.
        /// </summary>
        private void PauseState(State state)
        {
            RemoveAllAccesses();
            if (state.Is(EStateType.SubStateMachine))
                return;
            state.Deactivate();
        }

        private void ResumeState(State state)
        {
            CallOnFsmUpdate();
            if (state.Is(EStateType.SubStateMachine))
                return;
            state.Activate();
        }
        
        private void DeactivateState(State state)
        {
            state.Deactivate();
            _onStateDeactivated?.Invoke(state);
        }
        
        /// <summary>
        /// Called once per activation; it unsubscribes itself, then runs the first automatic
        /// transition from the current state whose own conditions and the machine's conditions
        /// pass.
        /// </summary>
        private void OnStateActivated()
        {
            if (_currentState == null)
            {
                Debug.LogError(name+" current state was null when activated",this);
            }
            else
            {
                _currentState.onActivation -= OnStateActivated;
            }

            // The pooled list is returned to its pool when the using block ends.
            using (PoolableList<State>.Pool(out var optionalLuckyStates))
            {
                foreach (var trans in _transitions)
                {
                    var hasCurrentStateTransition = trans.HasTransitionFrom(_currentState);
                    var optionalLuckyState = trans.To.Safe();
                    if (hasCurrentStateTransition && optionalLuckyState != null
                        && !optionalLuckyStates.Contains(optionalLuckyState))
                        optionalLuckyStates.Add(optionalLuckyState);
                    if (hasCurrentStateTransition && trans.Automatic
                        && trans.CheckConditionsForAutomaticTransition())
                    {
                        // A rejected automatic transition is logged and the loop goes on to the
                        // next transition.
                        if (!CheckTransition(_currentState, optionalLuckyState, out var blockingCondition))
                        {
                            Debug.Log($"{this} cannot transition automatically "+
                                      $"from {_currentState.DebugColor(Color.green)} "+
                                      $"to {optionalLuckyState.DebugColor(Color.yellow)} "+
                                      $"because {blockingCondition.DebugColor(Color.red)} condition prevent it !",
                                      blockingCondition as UnityEngine.Object ?? optionalLuckyState);
                        }
                        else
                        {
                            _latestExitState = null;
                            RunTransition(trans);
                            // Returning here skips the update below; RunTransition has already
                            // cleared access for the new transition.
                            return;
                        }
                    }
                }
            }
            // Reached when no automatic transition ran; it recomputes which states are legal from
            // the now active state.
            CallOnFsmUpdate();
        }

        private void OnTransitionStart()
        {
            Debug.Log($"<color=green>{this}</color> transition <color=red>{_currentTransition}</color> start",this);
             var state = _currentTransition.To;
             
            // The target is prepared before the transition's routine runs.
            if (state != null) state.Prepare();
            
            CallOnFsmUpdate();
            _onTransitionStart?.Invoke(_currentTransition);
        }

        private void OnTransitionEnd()
        {
            Debug.Log($"<color=green>{this}</color> transition <color=red>{_currentTransition}</color> finished",this);
            _currentState?.CleanUp();
            _currentState = null;
            var state = _currentTransition.To;
            var transition = _currentTransition;
            // Cleared before SetState so the machine is not Blocked while the new state activates,
            // which lets an automatic transition start from it.
            _currentTransition = null;
            SetState(state);
            // AfterRun is called after the target has been set, using the transition captured
            // above.
            if (transition != null)
                transition.AfterRun();

            CallOnFsmUpdate();
            _onTransitionEnd?.Invoke(transition);
        }
        
        #endregion
        #region Utilities
        
        private void RemoveAllAccesses()
        {
            UpdateLegaStates(null);
        }
        
        private void CallOnFsmUpdate()
        {
            this.TryCallUpdateCallbackOrDelay();
        }
        
        /// <summary>
        /// Nothing is legal while uninitialised, paused or mid-transition. When a state is active,
        /// the legal states are the distinct targets of transitions from it that pass the
        /// registered conditions. Otherwise the legal set is built from the Entry states.
        /// </summary>
        private void ReCheckValidTransitions()
        {
            if (!IsInit || Paused || Blocked)
            {
                RemoveAllAccesses();
                return;
            }

            using (PoolableList<State>.Pool(out var legals))
            {
                if (IsActive)
                {
                    foreach (var transition in _transitions)
                    {
                        var toState = transition.To.Safe();
                        if(transition.HasTransitionFrom(_currentState)
                           && !legals.Contains(toState)
                           && CheckTransition(_currentState,toState, out _)
                           && toState.IsNotNull())
                            legals.Add(toState);
                    }
                }
                else
                {
                    //Re-registering Entry States only if everything is valid
                    foreach (var fsmState in _states)
                    {
                        // Each state is passed to RegisterElement with its Entry flag.
                        legals.RegisterElement(fsmState,fsmState.Is(EStateType.Entry));
                    }
                }
                UpdateLegaStates(legals);
            }
        }
        /// <summary>
        /// Disables every state first and then enables only the legal ones; a null list leaves
        /// every state disabled.
        /// </summary>
        private void UpdateLegaStates(List<State> legals)
        {
            using (this.LockUpdate())
            {
                foreach (var state in _states)
                {
                    state.SetCanBeActivated(false);
                }

                foreach (var state in legals.Safe())
                {
                    state.SetCanBeActivated(true);
                }
            }
        }
        #endregion

        public void RegisterUpdateCallback(Action callback, bool toggle)
        {
            RegisterFsmUpdate(callback, toggle);
        }

        /// <summary>
        /// Legal states are recomputed before the callbacks run, so callbacks see the current
        /// access.
        /// </summary>
        void ILockableUpdateable.CallUpdateCallback()
        {
            ReCheckValidTransitions();
            _onFsmUpdateCallback?.Invoke();
        }
    }
}
