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
            new GameObject("Runner").AddComponent<CoroutineRunner>();
            Make<Tick>(("_frameDuration", Asset<FloatValue>("Frame", ("_value", Dt))));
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

        private static void PressKey(UnityEngine.InputSystem.InputControl key)
        {
            StandIn.InputDriver.Press(key);
            Frames(1, Dt);
            StandIn.InputDriver.Release(key);
            Frames(1, Dt);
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

            Frames(3, Dt);
            Assert.Same(_game, _fsm.CurrentState);

            _fsm.Request(_end);
            RunUntil(() => !_fsm.IsActive);
            flag.Set(true);
            StartFsm(_fsm, _menu);
            RunUntil(() => _fsm.CurrentState == _menu);
            _fsm.Request(_game);
            RunUntil(() => !_fsm.IsActive);
            Assert.Same(_end, _fsm.LatestExitState);
        }

        // ---- 2. State-driven components ----

        [Fact]
        public void Job2_GameObjectsControllerShowsHudOnlyInGame()
        {
            var hud = new GameObject("HUD");
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _game), ("_gameObjects", new List<GameObject> { hud }));
            StartFsm(_fsm, _menu);
            Assert.False(hud.activeSelf);

            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.True(hud.activeSelf);

            _fsm.Request(_end);
            RunUntil(() => !_fsm.IsActive);
            Assert.False(hud.activeSelf);
        }

        [Fact]
        public void Job2_TimerControllerRequestsEndAfterTwoSeconds()
        {
            Make<TimerStateController>(("_fsm", _fsm), ("_state", _game), ("_nextState", _end), ("_duration", new FloatValueRef(2f)));
            StartFsm(_fsm, _menu);
            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);

            float seconds = RunUntil(() => !_fsm.IsActive);
            Assert.InRange(seconds, 1.9f, 2.3f);
            Assert.Same(_end, _fsm.LatestExitState);
        }

        [Fact]
        public void ControllerIsEnabledOnlyWhileItsStateIsActiveAndSkipsUpdatesWhilePaused()
        {
            var timer = Make<TimerStateController>(("_fsm", _fsm), ("_state", _game), ("_nextState", _end), ("_duration", new FloatValueRef(0.5f)));
            StartFsm(_fsm, _menu);
            Assert.False(timer.enabled);
            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.True(timer.enabled);

            _fsm.Paused = true;
            Assert.False(timer.enabled);
            Frames(10, Dt);
            Assert.Same(_game, _fsm.CurrentState);
            _fsm.Paused = false;
            RunUntil(() => !_fsm.IsActive);
        }

        [Fact]
        public void ControllerAddedWhileItsStateIsActiveIsActivatedAtOnce()
        {
            StartFsm(_fsm, _menu);
            var hud = new GameObject("HUD");
            hud.SetActive(false);
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _menu), ("_gameObjects", new List<GameObject> { hud }));
            Assert.True(hud.activeSelf);
        }

        [Fact]
        public void PauseControllerPausesOtherFsmsDuringItsStateAndTransitionsAsSet()
        {
            var other = NewFsm("Other", new[] { NewState("Idle", EStateType.Entry) });
            var pause = Asset<FsmPause>("Pause", ("_fsms", new List<FiniteStateMachine> { other }));
            Make<PauseFSMStateController>(("_fsm", _fsm), ("_state", _game), ("_pause", pause), ("_duringTransition", false));
            Wait(1f, _fsm, _menuToGame);
            Wait(1f, _fsm, _gameToEnd);
            StartFsm(_fsm, _menu);

            _fsm.Request(_game);
            Frames(3, Dt);
            Assert.False(other.Paused);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.True(other.Paused);
            _fsm.Request(_end);
            Frames(3, Dt);
            Assert.False(other.Paused);
            RunUntil(() => !_fsm.IsActive);
            Assert.False(other.Paused);
        }

        [Fact]
        public void RequestStatesControllerDrivesAnotherFsmFromItsState()
        {
            var idle = NewState("Idle", EStateType.Entry);
            var busy = NewState("Busy");
            var other = NewFsm("Other", new[] { idle, busy }, NewTransition("ToIdle", idle), NewTransition("IdleToBusy", busy, idle), NewTransition("BusyToIdle", idle, busy));
            Make<RequestStatesController>(("_fsm", _fsm), ("_state", _game), ("_targetFSM", other), ("_requestOnActivate", busy), ("_requestOnDesactivate", idle));
            StartFsm(other, idle);
            StartFsm(_fsm, _menu);

            _fsm.Request(_game);
            RunUntil(() => other.CurrentState == busy);
            _fsm.Request(_end);
            RunUntil(() => other.CurrentState == idle && !_fsm.IsActive);
        }

        [Fact]
        public void SubStateMachineStateActivatesItsControllersAfterTheSubFsmExits()
        {
            var intro = NewState("Intro", EStateType.Entry);
            var done = NewState("Done", EStateType.Exit);
            var sub = NewFsm("Sub", new[] { intro, done }, NewTransition("ToIntro", intro), NewTransition("IntroToDone", done, intro));
            Set(_game, ("_type", EStateType.SubStateMachine), ("_subFSM", sub), ("_subFsmEntryState", intro));
            var early = new GameObject("Early");
            var late = new GameObject("Late");
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _game), ("_activateDuringSubFSM", true), ("_gameObjects", new List<GameObject> { early }));
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _game), ("_gameObjects", new List<GameObject> { late }));
            StartFsm(_fsm, _menu);

            _fsm.Request(_game);
            RunUntil(() => sub.CurrentState == intro);
            Assert.True(early.activeSelf);
            Assert.False(late.activeSelf);
            sub.Request(done);
            RunUntil(() => !sub.IsActive);
            Assert.True(late.activeSelf);
        }

        // ---- 3. State activators ----

        [Fact]
        public void Job3_ButtonActivatorIsInteractableOnlyWhenItsStateCanBeRequested()
        {
            var button = Make<Button>();
            Make<ButtonStateActivator>(("_fsm", _fsm), ("_state", _game), ("_button", button));
            StartFsm(_fsm, _menu);
            Assert.True(button.interactable);

            Click(button);
            Assert.Same(_menuToGame, _fsm.CurrentTransition);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.False(button.interactable);
        }

        [Fact]
        public void ActivatorConditionVetoesActivation()
        {
            var flag = Asset<BoolValue>("Flag", ("_value", false));
            var button = Make<Button>();
            Make<ButtonStateActivator>(("_fsm", _fsm), ("_state", _game), ("_button", button),
                ("_condition", Asset<BoolValueCondition>("IsFlag", ("_condition", flag))));
            StartFsm(_fsm, _menu);
            Assert.False(button.interactable);
        }

        [Fact]
        public void PublicActivatorWithAutoActivationRequestsAsSoonAsItCan()
        {
            Make<PublicStateActivator>(("_fsm", _fsm), ("_state", _game), ("_autoActivation", new BoolValueRef(true)));
            StartFsm(_fsm, _menu);
            RunUntil(() => _fsm.CurrentState == _game);
        }

        // ---- 4. State overriders ----

        [Fact]
        public void Job4_KeyPressSwapsGameControllersForPauseAndBack()
        {
            var keyboard = UnityEngine.InputSystem.InputSystem.AddDevice<UnityEngine.InputSystem.Keyboard>();
            var action = new UnityEngine.InputSystem.InputAction("Pause", binding: "<Keyboard>/escape");
            action.Enable();
            var key = new Rentetor.Tools.Inputs.InputActionValueRef();
            key.SetFixed(action);
            var pause = NewState("Pause");
            Set(_game, ("_overridable", true), ("_overrideState", pause));
            _fsm.States.Add(pause);
            var hud = new GameObject("HUD");
            var menu = new GameObject("PauseMenu");
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _game), ("_gameObjects", new List<GameObject> { hud }));
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", pause), ("_gameObjects", new List<GameObject> { menu }));
            Make<InputToggleStateOverrider>(("_state", _game), ("_overrideKey", key));
            StartFsm(_fsm, _menu);
            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.True(hud.activeSelf);
            Assert.False(menu.activeSelf);

            PressKey(keyboard.escapeKey);
            Assert.False(hud.activeSelf);
            Assert.True(menu.activeSelf);

            PressKey(keyboard.escapeKey);
            Assert.True(hud.activeSelf);
            Assert.False(menu.activeSelf);
        }

        [Fact]
        public void OverridingAStateThatIsNotOverridableLogsAnError()
        {
            StartFsm(_fsm, _menu);
            _errors.Clear();
            _menu.SetOverriden(true);
            Assert.Single(_errors);
            Assert.False(_menu.GetOverriden());
        }

        // ---- 5. Conditions ----

        [Fact]
        public void Job5_AndOfNothingIsTrueOrOfNothingIsFalse()
        {
            Assert.True(Asset<FsmConditionAnd>("And", ("_conditions", new List<FsmCondition>())).IsValid());
            Assert.False(Asset<FsmConditionOr>("Or", ("_conditions", new List<FsmCondition>())).IsValid());
        }

        [Fact]
        public void CompositeConditionsCombineTheirParts()
        {
            var yes = Asset<BoolValueCondition>("Yes", ("_condition", Asset<BoolValue>("T", ("_value", true))));
            var no = Asset<BoolValueCondition>("No", ("_condition", Asset<BoolValue>("F", ("_value", false))));
            Assert.False(Asset<FsmConditionAnd>("And", ("_conditions", new List<FsmCondition> { yes, no })).IsValid());
            Assert.True(Asset<FsmConditionOr>("Or", ("_conditions", new List<FsmCondition> { no, yes })).IsValid());
            Assert.True(Asset<FsmConditionNot>("Not", ("_condition", no)).IsValid());
            Assert.ThrowsAny<Exception>(() => Asset<FsmConditionNot>("Not").IsValid());
        }

        [Fact]
        public void ExitStateConditionHoldsAfterAListedExitUntilReset()
        {
            var condition = Asset<FsmExitStateCondition>("Exited", ("_fsm", _fsm), ("_validExitStates", new List<State> { _end }));
            StartFsm(_fsm, _menu);
            Assert.False(condition.IsValid());
            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);
            _fsm.Request(_end);
            RunUntil(() => !_fsm.IsActive);
            Assert.True(condition.IsValid());

            var reset = new GameObject("Reset");
            Add<ResetFSMExitStateConditionComponent>(reset, ("_conditions", new List<FsmExitStateCondition> { condition }));
            Assert.False(condition.IsValid());
            StartFsm(_fsm, _menu);
            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);
            _fsm.Request(_end);
            RunUntil(() => !_fsm.IsActive);
            Assert.True(condition.IsValid());
        }

        [Fact]
        public void RunOnlyOnceConditionClosesAfterItsTransitionRunsUntilCleared()
        {
            var once = Asset<RunTransitionOnlyOnceCondition>("Once");
            Set(_menuToGame, ("_conditions", new FsmCondition[] { once }), ("_automatic", true));
            View<RunTransitionOnlyOnce>(_fsm, _menuToGame, ("_condition", once));
            View<ClearTransitionOnlyRunOnce>(_fsm, _gameToEnd, ("_condition", once));
            Assert.True(once.IsValid());
            StartFsm(_fsm, _menu);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.False(once.IsValid());

            _fsm.Request(_end);
            RunUntil(() => !_fsm.IsActive);
            Assert.True(once.IsValid());
        }

        // ---- 6. Transition views ----

        // Host seconds the Menu→Game transition takes once requested.
        private float TimeMenuToGame()
        {
            StartFsm(_fsm, _menu);
            Assert.True(_fsm.Request(_game));
            return RunUntil(() => _fsm.CurrentState == _game);
        }

        [Fact]
        public void Job6_CompositeRunsItsViewsInTurnAndParallelTogether()
        {
            var composite = View<CompositeTransitionView>(_fsm, _menuToGame, ("_transitions", new List<TransitionView> { Wait(1f), Wait(1f) }));
            Assert.InRange(TimeMenuToGame(), 2f, 2.4f);

            composite.Transitions.Clear();
            composite.Transitions.Add(View<ParallelTransitionView>(null, null, ("_transitions", new List<TransitionView> { Wait(1f), Wait(1f) })));
            _fsm.Request(_end);
            RunUntil(() => !_fsm.IsActive);
            Assert.InRange(TimeMenuToGame(), 1f, 1.4f);
        }

        [Fact]
        public void ParallelWithoutWaitEndsAtOnceAndWithDelayStaggersItsViews()
        {
            var noWait = View<ParallelTransitionView>(null, null, ("_waitCompletion", new BoolValueRef(false)),
                ("_transitions", new List<TransitionView> { Wait(1f), Wait(1f) }));
            Assert.InRange(RunRoutine(noWait.Run()), 0f, 0.15f);

            var staggered = View<ParallelTransitionView>(null, null, ("_delay", new FloatValueRef(0.5f)),
                ("_transitions", new List<TransitionView> { Wait(1f), Wait(1f) }));
            Assert.InRange(RunRoutine(staggered.Run()), 1.5f, 1.8f);
        }

        [Fact]
        public void ConditionalRunsTheViewOfItsBranchAndProxyForwards()
        {
            var flag = Asset<BoolValue>("Flag", ("_value", false));
            var valid = new GameObject("Valid");
            var invalid = new GameObject("Invalid");
            valid.SetActive(false);
            invalid.SetActive(false);
            var conditional = View<ConditionalTransition>(null, null, ("_condition", flag),
                ("_transitionView", View<ActivateGameObjectsTransition>(null, null, ("_toActivate", new List<GameObject> { valid }), ("_toDeactivate", new List<GameObject>()))),
                ("_invalidTransitionView", View<ActivateGameObjectsTransition>(null, null, ("_toActivate", new List<GameObject> { invalid }), ("_toDeactivate", new List<GameObject>()))));
            var proxy = View<ProxyTransition>(null, null, ("_transitionView", conditional));

            RunRoutine(proxy.Run());
            Assert.True(invalid.activeSelf);
            Assert.False(valid.activeSelf);
            flag.Set(true);
            RunRoutine(proxy.Run());
            Assert.True(valid.activeSelf);
        }

        [Fact]
        public void ViewIsEnabledOnlyWhileItRunsAndResetViewResetsItsViews()
        {
            var target = Make<FloatTargetValue>(("_valueRef", new FloatValueRef(0f)));
            var curve = View<PlayAnimationCurveTransition>(null, null, ("_curve", new CurveValueRef(AnimationCurve.Linear(0, 0, 1, 1))),
                ("_duration", new FloatValueRef(1f)), ("_target", target));
            Assert.False(curve.enabled);
            var wait = curve.Run().StartAndWait();
            Frames(2, Dt);
            Assert.True(curve.enabled);
            RunUntil(() => wait.IsNullOrStopped());
            Assert.False(curve.enabled);

            target.SetValue(0.3f);
            RunRoutine(View<ResetTransitionView>(null, null, ("_views", new List<ResetableTransitionView> { curve })).Run());
            Assert.Equal(1f, target.GetValue());
        }

        // ---- 7. Animated steps ----

        [Fact]
        public void Job7_LinearCurveRisesToExactlyOneAndIncrementIntCountsUp()
        {
            var target = Make<FloatTargetValue>(("_valueRef", new FloatValueRef(-1f)));
            var curve = View<PlayAnimationCurveTransition>(null, null, ("_curve", new CurveValueRef(AnimationCurve.Linear(0, 0, 1, 1))),
                ("_duration", new FloatValueRef(2f)), ("_target", target));
            var values = new List<float>();
            var wait = curve.Run().StartAndWait();
            float seconds = RunUntil(() => { values.Add(target.GetValue()); return wait.IsNullOrStopped(); });
            Assert.InRange(seconds, 2f, 2.3f);
            for (int i = 1; i < values.Count; i++)
                Assert.True(values[i] >= values[i - 1]);
            Assert.InRange(values[values.Count / 2], 0.3f, 0.7f);
            Assert.Equal(1f, target.GetValue());

            var output = Make<IntTargetValue>(("_valueRef", new IntValueRef(10)));
            var progress = Make<FloatTargetValue>(("_valueRef", new FloatValueRef(0f)));
            var increment = View<IncrementIntTransition>(null, null, ("_duration", new FloatValueRef(1f)), ("_progress", progress),
                ("_curve", new CurveValueRef(AnimationCurve.Linear(0, 0, 1, 1))), ("_incrementation", new IntValueRef(5)), ("_output", output));
            var counted = new Dictionary<int, float>();
            var running = increment.Run().StartAndWait();
            RunUntil(() => { counted[Mathf.RoundToInt(progress.GetValue() * 10)] = output.GetValue(); return running.IsNullOrStopped(); });
            Assert.Equal(12, counted[5]);
            Assert.Equal(15, output.GetValue());
        }
    }
}
