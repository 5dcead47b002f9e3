using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools;
using Rentetor.Tools.FSM;
using Rentetor.Tools.FSM.Controllers;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Values;
using Xunit;

namespace Rentetor.Tests
{
    /// <summary>
    /// The state machine of src/Rentetor/Tools/FSM run on the stand-in host: assets made in code,
    /// components on GameObjects of a scene built in code, the project's CoroutineRunner and Tick.
    /// </summary>
    public class FsmTests : HostTest
    {
        private const float Dt = 0.1f;
        private readonly List<string> _errors = new List<string>();
        private State _menu, _game, _end;
        private Transition _toMenu, _menuToGame, _gameToEnd;
        private FiniteStateMachine _fsm;

        public FsmTests()
        {
            Application.logMessageReceived += OnLog;
            var runner = new GameObject("Runner");
            runner.AddComponent<CoroutineRunner>();
            Add<Tick>(runner, ("_frameDuration", Asset<FloatValue>("Frame", ("_value", 0.1f))));
            _menu = NewState("Menu", EStateType.Entry);
            _game = NewState("Game");
            _end = NewState("End", EStateType.Exit);
            _toMenu = NewTransition("ToMenu", _menu);
            _menuToGame = NewTransition("MenuToGame", _game, _menu);
            _gameToEnd = NewTransition("GameToEnd", _end, _game);
            _fsm = NewFsm("Main", new[] { _menu, _game, _end }, _toMenu, _menuToGame, _gameToEnd);
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            base.Dispose();
        }

        private void OnLog(string message, string stack, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
                _errors.Add(message);
        }

        // ---- building the scene and the assets ----

        private static T Set<T>(T target, params (string field, object value)[] fields)
        {
            foreach (var (name, value) in fields)
            {
                FieldInfo info = null;
                for (var type = target.GetType(); info == null && type != null; type = type.BaseType)
                    info = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                Assert.True(info != null, $"{target.GetType().Name} has no field {name}");
                info.SetValue(target, value);
            }
            return target;
        }

        private static T Asset<T>(string name, params (string, object)[] fields) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return Set(asset, fields);
        }

        // Adds a component with its fields set before it wakes, as a loaded scene does.
        private static T Add<T>(GameObject go, params (string, object)[] fields) where T : Component
        {
            bool active = go.activeSelf;
            go.SetActive(false);
            var component = Set(go.AddComponent<T>(), fields);
            go.SetActive(active);
            return component;
        }

        private static T Make<T>(params (string, object)[] fields) where T : Component => Add<T>(new GameObject(typeof(T).Name), fields);

        private static State NewState(string name, EStateType type = EStateType.Default, params (string, object)[] fields)
        {
            var state = Asset<State>(name, ("_type", type));
            return Set(state, fields);
        }

        private static Transition NewTransition(string name, State to, params State[] from) =>
            Asset<Transition>(name, ("_from", new List<State>(from)), ("_to", to));

        private static FiniteStateMachine NewFsm(string name, State[] states, params Transition[] transitions) =>
            Asset<FiniteStateMachine>(name, ("_states", new List<State>(states)), ("_transitions", new List<Transition>(transitions)));

        private static T View<T>(FiniteStateMachine fsm, Transition transition, params (string, object)[] fields) where T : TransitionView
        {
            var list = new List<(string, object)>(fields) { ("_fsm", fsm), ("_transition", transition) };
            return Make<T>(list.ToArray());
        }

        private static WaitOrSkipTransitionView Wait(float seconds, FiniteStateMachine fsm = null, Transition transition = null) =>
            View<WaitOrSkipTransitionView>(fsm, transition, ("_duration", new FloatValueRef(seconds)));

        private void StartFsm(FiniteStateMachine fsm, State entry)
        {
            Make<InitFSM>(("_fsm", fsm), ("_entryState", entry));
            Frames(2, Dt);
        }

        // Frames until the condition holds; returns the host time it took.
        private static float RunUntil(Func<bool> done, float maxSeconds = 20f)
        {
            float start = Time.time;
            while (!done())
            {
                Assert.True(Time.time - start < maxSeconds, "timed out");
                Frames(1, Dt);
            }
            return Time.time - start;
        }

        private static float RunRoutine(IEnumerator routine)
        {
            var wait = routine.StartAndWait();
            return RunUntil(() => wait.IsNullOrStopped());
        }

        private static void Click(Button button) => button.OnPointerClick(new PointerEventData(EventSystem.current));

        // ---- 1. FSM core ----

        [Fact]
        public void Job1_FsmRunsFromEntryThroughGameToExit()
        {
            bool exited = false;
            _fsm.onExit += () => exited = true;
            Wait(0.5f, _fsm, _menuToGame);
            StartFsm(_fsm, _menu);
            Assert.Same(_menu, _fsm.CurrentState);

            Assert.True(_fsm.Request(_game));
            Frames(2, Dt);
            Assert.Same(_menuToGame, _fsm.CurrentTransition);
            RunUntil(() => _fsm.CurrentTransition == null);
            Assert.Same(_game, _fsm.CurrentState);

            Assert.True(_fsm.Request(_end));
            RunUntil(() => !_fsm.IsActive);
            Assert.Same(_end, _fsm.LatestExitState);
            Assert.True(exited);
        }

        [Fact]
        public void RequestDuringTransitionIsRefusedWithAnError()
        {
            Wait(1f, _fsm, _menuToGame);
            StartFsm(_fsm, _menu);
            Assert.True(_fsm.Request(_game));
            _errors.Clear();

            Assert.False(_fsm.Request(_end));
            Assert.Single(_errors);
        }

        [Fact]
        public void RequestOfAStateOfAnotherFsmThrows()
        {
            StartFsm(_fsm, _menu);
            Assert.Throws<ArgumentException>(() => _fsm.Request(NewState("Foreign")));
            Assert.Throws<ArgumentException>(() => _fsm.CanRequest(NewState("Foreign")));
        }

        [Fact]
        public void RequestWithoutTransitionIsRefused()
        {
            StartFsm(_fsm, _menu);
            Assert.False(_fsm.CanRequest(_end));
            Assert.False(_fsm.Request(_end));
            Assert.Same(_menu, _fsm.CurrentState);
        }

        [Fact]
        public void AutomaticTransitionFiresRightAfterActivationWhenItsConditionsHold()
        {
            var flag = Asset<BoolValue>("Flag", ("_value", false));
            var condition = Asset<BoolValueCondition>("IsFlag", ("_condition", flag));
            Set(_gameToEnd, ("_automatic", true), ("_conditions", new FsmCondition[] { condition }));
            StartFsm(_fsm, _menu);

            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentTransition == null);
            Assert.Same(_game, _fsm.CurrentState);

            flag.Set(true);
            _fsm.Request(_end);          // refused: no path Game→? but End is automatic only on activation
            StartFsm(_fsm, _menu);
            _fsm.Request(_game);
            RunUntil(() => !_fsm.IsActive);
            Assert.Same(_end, _fsm.LatestExitState);
        }
    }
}
