/*
 * Serialized tables map states and transitions to Unity objects, and a typed subclass acts on the
 * object found when a state activates or deactivates or a transition starts or ends. Listen hands
 * four cached callbacks to the static FiniteStateMachine.Listen, and the toggle decides between
 * subscribing and unsubscribing. InitFsmListener calls Listen from its Awake and OnDestroy, tying
 * the subscription to that component's lifetime. Each callback reads its own table and calls
 * Perform only when an entry exists and its object is a T; entries of another type are ignored.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    public abstract class FsmListener : RentetorScriptableObject
    {
        /// <summary>
        /// Concrete subclasses of the generic pair and dictionary, so they can carry the
        /// Serializable attribute and be used as serialized fields.
        /// </summary>
        [Serializable]
        internal class StateObjectPair : Pair<State, UnityEngine.Object> { }

        [Serializable]
        internal class SerializedStateObjectDictionary : SerializedDictionary<State, UnityEngine.Object, StateObjectPair> { }

        [SerializeField] internal SerializedStateObjectDictionary _stateActivationListener;
        [SerializeField] internal SerializedStateObjectDictionary _stateDeactivationListener;

        [Serializable]
        internal class TransitionObjectPair : Pair<Transition, UnityEngine.Object> { }

        [Serializable]
        internal class SerializedTransitionObjectDictionary : SerializedDictionary<Transition, UnityEngine.Object, TransitionObjectPair> { }

        /// <summary>
        /// Transition tables: activation entries fire when a transition starts, deactivation
        /// entries when it ends.
        /// </summary>
        [SerializeField] internal SerializedTransitionObjectDictionary _transitionActivationListener;
        [SerializeField] internal SerializedTransitionObjectDictionary _transitionDeactivationListener;

        public abstract void Listen(bool toggle);
    }

    public abstract class FsmListener<T> : FsmListener where T : UnityEngine.Object
    {
        private Action<State> _onStateActivated;
        private Action<State> _onStateDeactivated;
        private Action<Transition> _onTransitionStart;
        private Action<Transition> _onTransitionEnd;

        private Action<State> OnStateActivatedAction => _onStateActivated ??= OnStateActivated;
        private Action<State> OnStateDeactivatedAction => _onStateDeactivated ??= OnStateDeactivated;
        private Action<Transition> OnTransitionStartAction => _onTransitionStart ??= OnTransitionStart;
        private Action<Transition> OnTransitionEndAction => _onTransitionEnd ??= OnTransitionEnd;

        /// <summary>
        /// Sealed so subclasses only supply Perform; the same four delegates are passed for both
        /// toggle values.
        /// </summary>
        public sealed override void Listen(bool toggle)
        {
            FiniteStateMachine.Listen(OnStateActivatedAction, OnStateDeactivatedAction, OnTransitionStartAction, OnTransitionEndAction, toggle);
        }

        private void OnStateActivated(State state)
        {
            // Example: if the state maps to a Sprite but T is AudioClip, the type test fails and
            // nothing is performed.
            if (_stateActivationListener.TryGetValue(state, out var value) && value is T tValue)
                Perform(tValue);
        }

        private void OnStateDeactivated(State state)
        {
            if (_stateDeactivationListener.TryGetValue(state, out var value) && value is T tValue)
                Perform(tValue);
        }

        private void OnTransitionStart(Transition transition)
        {
            if (_transitionActivationListener.TryGetValue(transition, out var value) && value is T tValue)
                Perform(tValue);
        }

        private void OnTransitionEnd(Transition transition)
        {
            if (_transitionDeactivationListener.TryGetValue(transition, out var value) && value is T tValue)
                Perform(tValue);
        }

        protected abstract void Perform(T value);
    }

    public class InitFsmListener : MonoBehaviour
    {
        [SerializeField] private FsmListener _listener;

        private void Awake()
        {
            Register(true);
        }

        private void OnDestroy()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            // _listener must be assigned in the inspector; Awake subscribes it and OnDestroy
            // unsubscribes it.
            _listener.Listen(toggle);
        }
    }
}
