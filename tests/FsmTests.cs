/*
 * Drives the finite state machine and the tools around it (controllers, activators, overriders,
 * conditions, transition views, flow post-processors, skip time and a splash screen) by stepping
 * frames of a fixed 0.1 s. Each test then asserts on states, elapsed time and scene objects. The
 * constructor builds one shared three-state machine: Menu as entry, Game, and End as exit, with
 * one entry transition and two forward transitions. Each test adds components or assets to that
 * machine before starting it through StartFsm. Waiting goes through RunUntil, which steps frames
 * until a condition holds and returns the elapsed unscaled time, so every timing assert is a range
 * at least one step wide.
 */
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
        /// <summary>
        /// Length of every stepped frame and of the Tick frame duration, so elapsed times come in
        /// multiples of 0.1 s and timing asserts leave a step or more of slack.
        /// </summary>
        private const float Dt = 0.1f;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets these assets freshly built
        /// by the constructor.
        /// </summary>
        private State _menu, _game, _end;
        /// <summary>
        /// _toMenu has no source state, which makes it the entry transition; there is no Menu to
        /// End transition, and the refusal test depends on that.
        /// </summary>
        private Transition _toMenu, _menuToGame, _gameToEnd;
        private FiniteStateMachine _fsm;

        public FsmTests()
        {
            // Called before any scene object is made; tests that count entries in _errors clear
            // the list first, so only their own calls are counted.
            CaptureErrors();
            // Scene object holding the project's CoroutineRunner, made before any machine or view
            // is started.
            new GameObject("Runner").AddComponent<CoroutineRunner>();
            // Tick reads its frame duration from a FloatValue asset set to Dt, matching the step
            // that Frames uses throughout.
            Make<Tick>(("_frameDuration", Asset<FloatValue>("Frame", ("_value", Dt))));
            // Reaching End, the exit state, deactivates the machine, which tests detect through
            // IsActive and LatestExitState.
            _menu = NewState("Menu", EStateType.Entry);
            _game = NewState("Game");
            _end = NewState("End", EStateType.Exit);
            _toMenu = NewTransition("ToMenu", _menu);
            _menuToGame = NewTransition("MenuToGame", _game, _menu);
            _gameToEnd = NewTransition("GameToEnd", _end, _game);
            // Transitions are passed in this order; tests that read Transitions[0] on machines
            // built this way expect the entry transition there.
            _fsm = NewFsm("Main", new[] { _menu, _game, _end }, _toMenu, _menuToGame, _gameToEnd);
        }

        // ---- building the scene and the assets ----

        private static State NewState(string name, EStateType type = EStateType.Default) => Asset<State>(name, ("_type", type));

        /// <summary>
        /// Sources are copied into a new list; calling with no sources gives an entry transition,
        /// as for _toMenu, ToIntro and ToIdle.
        /// </summary>
        private static Transition NewTransition(string name, State to, params State[] from) =>
            Asset<Transition>(name, ("_from", new List<State>(from)), ("_to", to));

        /// <summary>
        /// Transitions are optional; the pause tests build one-state machines with none.
        /// </summary>
        private static FiniteStateMachine NewFsm(string name, State[] states, params Transition[] transitions) =>
            Asset<FiniteStateMachine>(name, ("_states", new List<State>(states)), ("_transitions", new List<Transition>(transitions)));

        /// <summary>
        /// Two-state machine for the sub machine tests: Intro is the entry, Done the exit, and
        /// IntroToDone the only way out, so tests end it by requesting Done.
        /// </summary>
        private static FiniteStateMachine NewSubFsm(out State intro, out State done)
        {
            intro = NewState("Intro", EStateType.Entry);
            done = NewState("Done", EStateType.Exit);
            return NewFsm("Sub", new[] { intro, done }, NewTransition("ToIntro", intro), NewTransition("IntroToDone", done, intro));
        }

        /// <summary>
        /// The fsm and transition pair is appended after the caller's fields; passing null for both
        /// gives a free-standing view that tests run through Run() instead of through a machine.
        /// </summary>
        private static T View<T>(FiniteStateMachine fsm, Transition transition, params (string, object)[] fields) where T : TransitionView
        {
            var list = new List<(string, object)>(fields) { ("_fsm", fsm), ("_transition", transition) };
            return Make<T>(list.ToArray());
        }

        /// <summary>
        /// With a machine and transition given, the wait is bound to that transition, and the first
        /// test expects that transition to stay current for about this many seconds.
        /// </summary>
        private static WaitOrSkipTransitionView Wait(float seconds, FiniteStateMachine fsm = null, Transition transition = null) =>
            View<WaitOrSkipTransitionView>(fsm, transition, ("_duration", new FloatValueRef(seconds)));

        /// <summary>
        /// Adds an InitFSM component for the machine and entry state, then runs two frames so the
        /// start has taken effect before the caller asserts, as the first test checks with Menu
        /// current.
        /// </summary>
        private void StartFsm(FiniteStateMachine fsm, State entry)
        {
            Make<InitFSM>(("_fsm", fsm), ("_entryState", entry));
            Frames(2, Dt);
        }

        // Frames until the condition holds; returns the host time it took.
        private static float RunUntil(Func<bool> done, float maxSeconds = 20f)
        {
            // Unscaled time keeps results in host seconds when skip tests change Time.timeScale;
            // for example, a 2 s view at scale 4 returns about 0.5.
            float start = Time.unscaledTime;
            // The condition is checked before each frame, so a condition that already holds
            // returns 0 without stepping.
            while (!done())
            {
                // Fails the test instead of looping forever; since the check comes before the
                // frame, up to maxSeconds plus one step can pass.
                Assert.True(Time.unscaledTime - start < maxSeconds, "timed out");
                Frames(1, Dt);
            }
            return Time.unscaledTime - start;
        }

        private static float RunRoutine(IEnumerator routine)
        {
            // Starts the routine and polls its handle; for example, two 1 s waits run in turn give
            // about 2 s.
            var wait = routine.StartAndWait();
            return RunUntil(() => wait.IsNullOrStopped());
        }

        /// <summary>
        /// Press and release each get their own frame, so input handling sees the key go down and
        /// then up as one toggle.
        /// </summary>
        private static void PressKey(UnityEngine.InputSystem.InputControl key)
        {
            StandIn.InputDriver.Press(key);
            Frames(1, Dt);
            StandIn.InputDriver.Release(key);
            Frames(1, Dt);
        }

        /// <summary>
        /// Calls the button's click handler directly with fresh pointer data, so no pointer input
        /// or raycast is involved and the click's effect is visible as soon as the call returns.
        /// </summary>
        private static void Click(Button button) => button.OnPointerClick(new PointerEventData(EventSystem.current));

        // ---- FSM core ----

        [Fact]
        public void FsmRunsFromEntryThroughGameToExit()
        {
            bool exited = false;
            // The closure records that the machine raised onExit when it ended at End.
            _fsm.onExit += () => exited = true;
            // A 0.5 s view keeps MenuToGame current for several frames.
            Wait(0.5f, _fsm, _menuToGame);
            StartFsm(_fsm, _menu);
            Assert.Same(_menu, _fsm.CurrentState);

            Assert.True(_fsm.Request(_game));
            // Two frames (0.2 s) let the requested transition begin.
            Frames(2, Dt);
            Assert.Same(_menuToGame, _fsm.CurrentTransition);
            // Set until its 0.5 s view finishes, 0.2 s of which have passed.
            Assert.InRange(RunUntil(() => _fsm.CurrentTransition == null), 0.3f, 0.45f);
            Assert.Same(_game, _fsm.CurrentState);

            // GameToEnd has no view, so the machine reaches End and deactivates within a few
            // frames.
            Assert.True(_fsm.Request(_end));
            RunUntil(() => !_fsm.IsActive);
            Assert.Same(_end, _fsm.LatestExitState);
            Assert.True(exited);
        }

        [Fact]
        public void RequestIsRefusedWithoutTransitionWhilePausedOrDuringATransitionAndThrowsForAForeignState()
        {
            // A 1 s view keeps MenuToGame running long enough to make a second request during it.
            Wait(1f, _fsm, _menuToGame);
            StartFsm(_fsm, _menu);
            // A state the machine does not list throws, unlike a listed state with no transition,
            // which just returns false.
            Assert.Throws<ArgumentException>(() => _fsm.Request(NewState("Foreign")));
            Assert.Throws<ArgumentException>(() => _fsm.CanRequest(NewState("Foreign")));
            // End is listed but has no transition from Menu, so both calls return false and the
            // state stays Menu.
            Assert.False(_fsm.CanRequest(_end));
            Assert.False(_fsm.Request(_end));
            Assert.Same(_menu, _fsm.CurrentState);

            // Cleared so only errors from the paused and mid-transition requests are counted.
            _errors.Clear();
            _fsm.Paused = true;
            // While paused both calls return false; the test expects exactly one error from the
            // two together.
            Assert.False(_fsm.CanRequest(_game));
            Assert.False(_fsm.Request(_game));
            Assert.Single(_errors);
            _fsm.Paused = false;

            // Succeeds after unpausing; the next request comes while MenuToGame still runs its 1 s
            // view, is refused and adds the second error.
            Assert.True(_fsm.Request(_game));
            Assert.False(_fsm.Request(_end));
            Assert.Equal(2, _errors.Count);
        }

        [Fact]
        public void AutomaticTransitionFiresRightAfterActivationWhenItsConditionsHold()
        {
            // GameToEnd becomes automatic but is gated on a flag that is false, so it must not
            // fire yet.
            var flag = Asset<BoolValue>("Flag", ("_value", false));
            var condition = Asset<BoolValueCondition>("IsFlag", ("_condition", flag));
            Set(_gameToEnd, ("_automatic", true), ("_conditions", new FsmCondition[] { condition }));
            StartFsm(_fsm, _menu);

            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentTransition == null);
            Assert.Same(_game, _fsm.CurrentState);

            // Three more frames in Game confirm that the automatic transition stays off while its
            // condition fails.
            Frames(3, Dt);
            Assert.Same(_game, _fsm.CurrentState);

            // End is requested by hand to finish this run, so the machine can be started again
            // with the flag set.
            _fsm.Request(_end);
            RunUntil(() => !_fsm.IsActive);
            // With the flag true, entering Game fires GameToEnd at once; worked: the walk from the
            // request to inactivity must fit in 0.15 s, meaning at most one 0.1 s step.
            flag.Set(true);
            StartFsm(_fsm, _menu);
            // StartFsm runs only two frames; waiting for Menu makes sure the restart has finished
            // before Game is requested.
            RunUntil(() => _fsm.CurrentState == _menu);
            _fsm.Request(_game);
            Assert.InRange(RunUntil(() => !_fsm.IsActive), 0f, 0.15f);
            Assert.Same(_end, _fsm.LatestExitState);
        }

        // ---- State-driven components ----

        [Fact]
        public void HudIsShownOnlyInGameAndTheTimerEndsGameAfterTwoSeconds()
        {
            // The HUD is tied to Game, and the timer requests End 2 s after Game becomes current.
            var hud = new GameObject("HUD");
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _game), ("_gameObjects", new List<GameObject> { hud }));
            Make<TimerStateController>(("_fsm", _fsm), ("_state", _game), ("_nextState", _end), ("_duration", new FloatValueRef(2f)));
            StartFsm(_fsm, _menu);
            // Hidden in Menu, because its controller is bound to Game.
            Assert.False(hud.activeSelf);

            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.True(hud.activeSelf);
            // Counted from arrival in Game: the 2 s timer gives inactivity between 1.9 and 2.3 s
            // once frame steps are allowed for.
            Assert.InRange(RunUntil(() => !_fsm.IsActive), 1.9f, 2.3f);
            Assert.Same(_end, _fsm.LatestExitState);
            // Leaving Game hides the HUD again, even though the machine has ended.
            Assert.False(hud.activeSelf);
        }

        [Fact]
        public void ControllerIsEnabledOnlyWhileItsStateIsActiveAndSkipsUpdatesWhilePaused()
        {
            // A short 0.5 s timer, so that after unpausing it ends the machine quickly.
            var timer = Make<TimerStateController>(("_fsm", _fsm), ("_state", _game), ("_nextState", _end), ("_duration", new FloatValueRef(0.5f)));
            StartFsm(_fsm, _menu);
            Assert.False(timer.enabled);
            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.True(timer.enabled);

            // Pausing disables the controller at once; ten frames (1 s, twice the timer) then pass
            // without leaving Game, so the timer does not advance while paused.
            _fsm.Paused = true;
            Assert.False(timer.enabled);
            Frames(10, Dt);
            Assert.Same(_game, _fsm.CurrentState);
            _fsm.Paused = false;
            // After unpausing, the timer ends the machine; RunUntil's timeout fails the test if it
            // does not.
            RunUntil(() => !_fsm.IsActive);
        }

        [Fact]
        public void ControllerAddedWhileItsStateIsActiveIsActivatedAtOnce()
        {
            StartFsm(_fsm, _menu);
            // The HUD starts inactive and its controller is made while Menu is already current; no
            // frame is stepped before the assert, so activation happens while the component is
            // added.
            var hud = new GameObject("HUD");
            hud.SetActive(false);
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _menu), ("_gameObjects", new List<GameObject> { hud }));
            Assert.True(hud.activeSelf);
        }

        [Fact]
        public void PauseControllerPausesOtherFsmsDuringItsStateAndTransitionsAsSet()
        {
            // The pause lists only the other machine; _duringTransition false means it must not
            // apply while the transitions into and out of Game run.
            var other = NewFsm("Other", new[] { NewState("Idle", EStateType.Entry) });
            var pause = Asset<FsmPause>("Pause", ("_fsms", new List<FiniteStateMachine> { other }));
            Make<PauseFSMStateController>(("_fsm", _fsm), ("_state", _game), ("_pause", pause), ("_duringTransition", false));
            // 1 s views on both transitions leave three frames inside each one to check.
            Wait(1f, _fsm, _menuToGame);
            Wait(1f, _fsm, _gameToEnd);
            StartFsm(_fsm, _menu);

            _fsm.Request(_game);
            // Inside MenuToGame, the other machine is not paused yet.
            Frames(3, Dt);
            Assert.False(other.Paused);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.True(other.Paused);
            _fsm.Request(_end);
            // Inside GameToEnd, the pause is already lifted instead of being held until End.
            Frames(3, Dt);
            Assert.False(other.Paused);
            RunUntil(() => !_fsm.IsActive);
            Assert.False(other.Paused);
        }

        [Fact]
        public void RequestStatesControllerDrivesAnotherFsmFromItsState()
        {
            // Other has Idle and Busy with transitions both ways; the controller requests Busy
            // when Game activates and Idle when Game deactivates.
            var idle = NewState("Idle", EStateType.Entry);
            var busy = NewState("Busy");
            var other = NewFsm("Other", new[] { idle, busy }, NewTransition("ToIdle", idle), NewTransition("IdleToBusy", busy, idle), NewTransition("BusyToIdle", idle, busy));
            Make<RequestStatesController>(("_fsm", _fsm), ("_state", _game), ("_targetFSM", other), ("_requestOnActivate", busy), ("_requestOnDesactivate", idle));
            // Other is started first, so it is in Idle and can take the request when Game
            // activates.
            StartFsm(other, idle);
            StartFsm(_fsm, _menu);

            _fsm.Request(_game);
            RunUntil(() => other.CurrentState == busy);
            _fsm.Request(_end);
            // Other returns to Idle as Game is left, and the main machine ends; both must hold
            // before the wait stops.
            RunUntil(() => other.CurrentState == idle && !_fsm.IsActive);
        }

        [Fact]
        public void SubStateMachineStateActivatesItsControllersAfterTheSubFsmExits()
        {
            var sub = NewSubFsm(out var intro, out var done);
            // Game becomes a sub machine state that runs Sub from Intro.
            Set(_game, ("_type", EStateType.SubStateMachine), ("_subFSM", sub), ("_subFsmEntryState", intro));
            var early = new GameObject("Early");
            var late = new GameObject("Late");
            // Early is marked to activate while the sub machine runs; Late keeps the default and
            // waits for the sub machine to exit.
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _game), ("_activateDuringSubFSM", true), ("_gameObjects", new List<GameObject> { early }));
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _game), ("_gameObjects", new List<GameObject> { late }));
            StartFsm(_fsm, _menu);

            _fsm.Request(_game);
            // While Sub is in Intro, only Early is active.
            RunUntil(() => sub.CurrentState == intro);
            Assert.True(early.activeSelf);
            Assert.False(late.activeSelf);
            // Requesting Done ends Sub, and Late is activated after that exit.
            sub.Request(done);
            RunUntil(() => !sub.IsActive);
            Assert.True(late.activeSelf);
        }

        [Fact]
        public void OverridingASubFsmStateForceQuitsTheSubFsmFinishingItsRunningStep()
        {
            var sub = NewSubFsm(out var intro, out var done);
            // Output starts at 0, and Sub's entry transition gets a 1 s view that adds 5 along a
            // linear curve, so partway through the value lies between 0 and 5.
            var output = Make<IntTargetValue>(("_valueRef", new IntValueRef(0)));
            View<IncrementIntTransition>(sub, sub.Transitions[0], ("_duration", new FloatValueRef(1f)),
                ("_curve", new CurveValueRef(AnimationCurve.Linear(0, 0, 1, 1))), ("_incrementation", new IntValueRef(5)), ("_output", output));
            // Game becomes an overridable sub machine state with its own override state.
            Set(_game, ("_type", EStateType.SubStateMachine), ("_subFSM", sub), ("_subFsmEntryState", intro),
                ("_overridable", true), ("_overrideState", NewState("Pause")));
            StartFsm(_fsm, _menu);
            _fsm.Request(_game);
            // Waits until the entry transition is running and output has begun to rise, so the
            // override lands on a step in progress.
            RunUntil(() => sub.CurrentTransition != null && output.GetValue() > 0);
            _errors.Clear();

            // A stopwatch measures real time: SetOverriden returns in well under the 1 s step, yet
            // output ends at the full 5 with no error logged and no current transition left in
            // Sub.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            _game.SetOverriden(true);
            Assert.True(watch.Elapsed.TotalSeconds < 1);
            Assert.Empty(_errors);
            Assert.Equal(5, output.GetValue());
            Assert.Null(sub.CurrentTransition);
        }

        // ---- State activators ----

        [Fact]
        public void ButtonActivatorIsInteractableOnlyWhenItsStateCanBeRequested()
        {
            // From Menu, Game can be requested, so the activator makes the button interactable.
            var button = Make<Button>();
            Make<ButtonStateActivator>(("_fsm", _fsm), ("_state", _game), ("_button", button));
            StartFsm(_fsm, _menu);
            Assert.True(button.interactable);

            // The click starts MenuToGame within the call, with no frame stepped.
            Click(button);
            Assert.Same(_menuToGame, _fsm.CurrentTransition);
            RunUntil(() => _fsm.CurrentState == _game);
            // From Game there is no transition to Game, so the button turns non-interactable.
            Assert.False(button.interactable);
        }

        [Fact]
        public void ActivatorConditionVetoesActivation()
        {
            // The activator's own condition reads a false flag, which keeps the button
            // non-interactable even though Game could be requested from Menu.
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
            // Auto activation requests Game with no click or call from the test; RunUntil fails on
            // timeout if that never happens.
            Make<PublicStateActivator>(("_fsm", _fsm), ("_state", _game), ("_autoActivation", new BoolValueRef(true)));
            StartFsm(_fsm, _menu);
            RunUntil(() => _fsm.CurrentState == _game);
        }

        // ---- State overriders ----

        [Fact]
        public void KeyPressSwapsGameControllersForPauseAndBack()
        {
            // Adds a keyboard device and an escape action, then wraps the enabled action in a
            // fixed InputActionValueRef for the overrider.
            var keyboard = UnityEngine.InputSystem.InputSystem.AddDevice<UnityEngine.InputSystem.Keyboard>();
            var action = new UnityEngine.InputSystem.InputAction("Pause", binding: "<Keyboard>/escape");
            action.Enable();
            var key = new Rentetor.Tools.Inputs.InputActionValueRef();
            key.SetFixed(action);
            var pause = NewState("Pause");
            // Game gets Pause as its override state, and Pause is added to the machine's states.
            Set(_game, ("_overridable", true), ("_overrideState", pause));
            _fsm.States.Add(pause);
            var hud = new GameObject("HUD");
            var menu = new GameObject("PauseMenu");
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", _game), ("_gameObjects", new List<GameObject> { hud }));
            Make<GameObjectsStateController>(("_fsm", _fsm), ("_state", pause), ("_gameObjects", new List<GameObject> { menu }));
            // The overrider targets Game only; each press of its key flips the override.
            Make<InputToggleStateOverrider>(("_state", _game), ("_overrideKey", key));
            StartFsm(_fsm, _menu);
            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.True(hud.activeSelf);
            Assert.False(menu.activeSelf);

            // The first press overrides Game: Game's HUD hides and Pause's menu shows.
            PressKey(keyboard.escapeKey);
            Assert.False(hud.activeSelf);
            Assert.True(menu.activeSelf);

            // The second press restores Game's objects.
            PressKey(keyboard.escapeKey);
            Assert.True(hud.activeSelf);
            Assert.False(menu.activeSelf);
        }

        [Fact]
        public void OverridingAStateThatIsNotOverridableLogsAnError()
        {
            // Menu is not marked overridable, so the call logs exactly one error and leaves the
            // flag false.
            StartFsm(_fsm, _menu);
            _errors.Clear();
            _menu.SetOverriden(true);
            Assert.Single(_errors);
            Assert.False(_menu.GetOverriden());
        }

        // ---- Conditions ----

        [Fact]
        public void AndOfNothingIsTrueOrOfNothingIsFalse()
        {
            // Empty lists follow the logic identities: And over nothing is true, Or over nothing
            // is false.
            Assert.True(Asset<FsmConditionAnd>("And", ("_conditions", new List<FsmCondition>())).IsValid());
            Assert.False(Asset<FsmConditionOr>("Or", ("_conditions", new List<FsmCondition>())).IsValid());
        }

        [Fact]
        public void CompositeConditionsCombineTheirParts()
        {
            // Worked: And of (true, false) is false, Or of (false, true) is true and Not of false
            // is true; a Not with no inner condition throws when evaluated.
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
            // Holds only when the machine last exited through a listed state, and End is the only
            // one listed.
            var condition = Asset<FsmExitStateCondition>("Exited", ("_fsm", _fsm), ("_validExitStates", new List<State> { _end }));
            StartFsm(_fsm, _menu);
            // Before any exit, the condition is false.
            Assert.False(condition.IsValid());
            _fsm.Request(_game);
            RunUntil(() => _fsm.CurrentState == _game);
            _fsm.Request(_end);
            RunUntil(() => !_fsm.IsActive);
            Assert.True(condition.IsValid());

            // Adding the reset component clears the condition at once, checked with no frame
            // stepped.
            var reset = new GameObject("Reset");
            Add<ResetFSMExitStateConditionComponent>(reset, ("_conditions", new List<FsmExitStateCondition> { condition }));
            Assert.False(condition.IsValid());
            // A second full run sets the condition again, so a reset does not block later exits.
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
            // MenuToGame becomes automatic and gated on the once condition; its
            // RunTransitionOnlyOnce view closes the condition, and the ClearTransitionOnlyRunOnce
            // view on GameToEnd reopens it.
            var once = Asset<RunTransitionOnlyOnceCondition>("Once");
            Set(_menuToGame, ("_conditions", new FsmCondition[] { once }), ("_automatic", true));
            View<RunTransitionOnlyOnce>(_fsm, _menuToGame, ("_condition", once));
            View<ClearTransitionOnlyRunOnce>(_fsm, _gameToEnd, ("_condition", once));
            // Open before any transition has run.
            Assert.True(once.IsValid());
            // Being automatic, MenuToGame fires by itself after the start, with no request.
            StartFsm(_fsm, _menu);
            RunUntil(() => _fsm.CurrentState == _game);
            // Closed once the transition has run.
            Assert.False(once.IsValid());

            _fsm.Request(_end);
            RunUntil(() => !_fsm.IsActive);
            // Reopened by the view on GameToEnd.
            Assert.True(once.IsValid());
        }

        // ---- Transition views ----

        [Fact]
        public void CompositeRunsItsViewsInTurnAndParallelTogether()
        {
            // Composite runs its two 1 s waits one after the other: 1 + 1 = 2 s, checked as 2 to
            // 2.15.
            var composite = View<CompositeTransitionView>(null, null, ("_transitions", new List<TransitionView> { Wait(1f), Wait(1f) }));
            Assert.InRange(RunRoutine(composite.Run()), 2f, 2.15f);

            // Parallel runs them together and waits for both: max(1, 1) = 1 s.
            var parallel = View<ParallelTransitionView>(null, null, ("_transitions", new List<TransitionView> { Wait(1f), Wait(1f) }));
            Assert.InRange(RunRoutine(parallel.Run()), 1f, 1.15f);
        }

        [Fact]
        public void ParallelWithoutWaitEndsAtOnceAndWithDelayStaggersItsViews()
        {
            // With _waitCompletion false, the parallel view returns within 0.25 s without waiting
            // for its 1 s views.
            var noWait = View<ParallelTransitionView>(null, null, ("_waitCompletion", new BoolValueRef(false)),
                ("_transitions", new List<TransitionView> { Wait(1f), Wait(1f) }));
            Assert.InRange(RunRoutine(noWait.Run()), 0f, 0.25f);

            // A 0.5 s delay staggers the second view: 0.5 + 1 = 1.5 s until the last one ends,
            // checked as 1.5 to 1.8.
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
            // The conditional runs _transitionView when the flag is true and
            // _invalidTransitionView when it is false; each branch activates a single object.
            var conditional = View<ConditionalTransition>(null, null, ("_condition", flag),
                ("_transitionView", View<ActivateGameObjectsTransition>(null, null, ("_toActivate", new List<GameObject> { valid }), ("_toDeactivate", new List<GameObject>()))),
                ("_invalidTransitionView", View<ActivateGameObjectsTransition>(null, null, ("_toActivate", new List<GameObject> { invalid }), ("_toDeactivate", new List<GameObject>()))));
            // The proxy forwards to the conditional, so running the proxy exercises both branches.
            var proxy = View<ProxyTransition>(null, null, ("_transitionView", conditional));

            // With the flag false, only the invalid branch has run.
            RunRoutine(proxy.Run());
            Assert.True(invalid.activeSelf);
            Assert.False(valid.activeSelf);
            // With the flag true, the valid branch runs.
            flag.Set(true);
            RunRoutine(proxy.Run());
            Assert.True(valid.activeSelf);
        }

        [Fact]
        public void ViewIsEnabledOnlyWhileItRunsAndResetViewResetsItsViews()
        {
            // The target starts at 0, and a 1 s linear curve drives it.
            var target = Make<FloatTargetValue>(("_valueRef", new FloatValueRef(0f)));
            var curve = View<PlayAnimationCurveTransition>(null, null, ("_curve", new CurveValueRef(AnimationCurve.Linear(0, 0, 1, 1))),
                ("_duration", new FloatValueRef(1f)), ("_target", target));
            // The view is disabled until it runs, enabled two frames into its run and disabled
            // again when its routine ends.
            Assert.False(curve.enabled);
            var wait = curve.Run().StartAndWait();
            Frames(2, Dt);
            Assert.True(curve.enabled);
            RunUntil(() => wait.IsNullOrStopped());
            Assert.False(curve.enabled);

            // The target is moved to 0.3; resetting the curve view brings it back to 0, the linear
            // curve's start value.
            target.SetValue(0.3f);
            RunRoutine(View<ResetTransitionView>(null, null, ("_views", new List<ResetableTransitionView> { curve })).Run());
            Assert.Equal(0f, target.GetValue());
        }

        // ---- Animated steps ----

        [Fact]
        public void LinearCurveRisesToExactlyOneAndIncrementIntCountsUp()
        {
            // The target starts at -1 so that any write by the curve shows; the curve lasts 2 s.
            var target = Make<FloatTargetValue>(("_valueRef", new FloatValueRef(-1f)));
            var curve = View<PlayAnimationCurveTransition>(null, null, ("_curve", new CurveValueRef(AnimationCurve.Linear(0, 0, 1, 1))),
                ("_duration", new FloatValueRef(2f)), ("_target", target));
            var values = new List<float>();
            var wait = curve.Run().StartAndWait();
            // Samples the target before every frame, the first included, so the list also holds
            // the -1 start.
            float seconds = RunUntil(() => { values.Add(target.GetValue()); return wait.IsNullOrStopped(); });
            Assert.InRange(seconds, 2f, 2.3f);
            // The samples never decrease along the run.
            for (int i = 1; i < values.Count; i++)
                Assert.True(values[i] >= values[i - 1]);
            // The middle sample falls near half the duration, where a linear curve gives about
            // 0.5; the range 0.3 to 0.7 allows for frame steps.
            Assert.InRange(values[values.Count / 2], 0.3f, 0.7f);
            // The final value is exactly 1, the curve's end, not a value one step short.
            Assert.Equal(1f, target.GetValue());

            // Output starts at 10 and gains 5 over 1 s, while progress is written to a separate
            // target.
            var output = Make<IntTargetValue>(("_valueRef", new IntValueRef(10)));
            var progress = Make<FloatTargetValue>(("_valueRef", new FloatValueRef(0f)));
            var increment = View<IncrementIntTransition>(null, null, ("_duration", new FloatValueRef(1f)), ("_progress", progress),
                ("_curve", new CurveValueRef(AnimationCurve.Linear(0, 0, 1, 1))), ("_incrementation", new IntValueRef(5)), ("_output", output));
            var counted = new Dictionary<int, float>();
            var running = increment.Run().StartAndWait();
            // Keys samples by tenths of progress, for example 0.5 to key 5; a later sample at the
            // same key overwrites an earlier one.
            RunUntil(() => { counted[Mathf.RoundToInt(progress.GetValue() * 10)] = output.GetValue(); return running.IsNullOrStopped(); });
            // Worked: at half progress, the output reads 12, between 10 and 15.
            Assert.Equal(12, counted[5]);
            // The output ends at 10 + 5 = 15.
            Assert.Equal(15, output.GetValue());
        }

        // ---- Logic steps ----

        [Fact]
        public void SubFsmTransitionLastsUntilTheSubFsmExits()
        {
            // As the view of MenuToGame, SubFSMTransition starts Sub at Intro.
            var sub = NewSubFsm(out var intro, out var done);
            View<SubFSMTransition>(_fsm, _menuToGame, ("_subFSM", sub), ("_entryState", intro));
            StartFsm(_fsm, _menu);
            _fsm.Request(_game);
            // Five frames after Sub reaches Intro, MenuToGame is still current, so the transition
            // waits on Sub.
            RunUntil(() => sub.CurrentState == intro);
            Frames(5, Dt);
            Assert.Same(_menuToGame, _fsm.CurrentTransition);

            // Once Sub exits through Done, the main machine arrives in Game.
            sub.Request(done);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.Same(done, sub.LatestExitState);
        }

        [Fact]
        public void InitFsmTransitionWaitsForTheTargetAndRequestStatesWalksTheChain()
        {
            // Other chains Idle, Busy and Over; its entry transition and IdleToBusy each get a 0.5
            // s view, and BusyToOver gets none.
            var idle = NewState("Idle", EStateType.Entry);
            var busy = NewState("Busy");
            var over = NewState("Over");
            var other = NewFsm("Other", new[] { idle, busy, over }, NewTransition("ToIdle", idle),
                NewTransition("IdleToBusy", busy, idle), NewTransition("BusyToOver", over, busy));
            Wait(0.5f, other, other.Transitions[0]);
            Wait(0.5f, other, other.Transitions[1]);
            // InitFSMTransition starts Other and returns only after its 0.5 s entry transition,
            // hence 0.5 to 1.1 s, with Idle current.
            var init = View<InitFSMTransition>(null, null, ("_targetFSM", other), ("_entryState", idle));
            Assert.InRange(RunRoutine(init.Run()), 0.5f, 1.1f);
            Assert.Same(idle, other.CurrentState);

            // The chain requests Busy and then Over, and ends with Over current after the 0.5 s
            // IdleToBusy view.
            var chain = View<RequestStatesTransition>(null, null, ("_targetFSM", other), ("_chain", new List<State> { busy, over }));
            RunRoutine(chain.Run());
            Assert.Same(over, other.CurrentState);
        }

        [Fact]
        public void ActivateGameObjectsLeavesAnObjectInBothListsInactive()
        {
            // A starts inactive and is activated; Both appears in both lists and ends inactive, so
            // deactivation wins.
            var a = new GameObject("A");
            var both = new GameObject("Both");
            a.SetActive(false);
            RunRoutine(View<ActivateGameObjectsTransition>(null, null, ("_toActivate", new List<GameObject> { a, both }),
                ("_toDeactivate", new List<GameObject> { both })).Run());
            Assert.True(a.activeSelf);
            Assert.False(both.activeSelf);
        }

        // ---- Flow post-processes ----

        private static FlowPostProcessor SetBool(BoolValue flag, bool value)
        {
            // STargetBool is a non-public nested type, so reflection builds a List of it and one
            // pair through a constructor taking the value and then the flag.
            var pairType = typeof(SetBoolValueProcessor).GetNestedType("STargetBool", BindingFlags.NonPublic);
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(pairType));
            list.Add(Activator.CreateInstance(pairType, value, flag));
            return Asset<SetBoolValueProcessor>("SetBool", ("_targets", list));
        }

        [Fact]
        public void FlowSetsTheFlagThenStartsTheFsmAndReportsItsSteps()
        {
            // The flow sets the flag and then starts the main machine; the listener records each
            // start and end as a (processor, start) pair.
            var flag = Asset<BoolValue>("Flag", ("_value", false));
            var initFsm = Asset<InitFSMProcessor>("InitFSM", ("_targetFSM", _fsm), ("_entryState", _menu));
            var flow = Asset<FlowPostProcess>("Flow", ("_postProcessors", new List<FlowPostProcessor> { SetBool(flag, true), initFsm }));
            var events = new List<(FlowPostProcessor, bool)>();
            flow.Listen(flow, (processor, start) => events.Add((processor, start)), true);

            // Expected events: the flow's start with a null processor, the start and end of
            // InitFSM, then the flow's end with null; no event is expected for the SetBool
            // processor.
            RunRoutine(flow.PostProcess());
            Assert.True(flag.GetValue);
            Assert.Same(_menu, _fsm.CurrentState);
            Assert.Equal(new List<(FlowPostProcessor, bool)> { (null, true), (initFsm, true), (initFsm, false), (null, false) }, events);
        }

        [Fact]
        public void PerformFlowProcessRunsTheFlowAsATransitionAndTriggerComponentFollowsItsProcessor()
        {
            // Sub is started by a flow post-processor, and the whole flow serves as the view of
            // MenuToGame.
            var sub = NewSubFsm(out var intro, out var done);
            var subFlow = Asset<SubFSMFlowPostProcessor>("SubFlow", ("_subFSM", sub), ("_entryState", intro));
            var flow = Asset<FlowPostProcess>("Flow", ("_postProcessors", new List<FlowPostProcessor> { subFlow }));
            View<PerformFlowProcess>(_fsm, _menuToGame, ("_postProcess", flow));
            var marker = new GameObject("Marker");
            // The marker's active state follows a bool target that IsTriggerFlowPostProcessor
            // drives from the sub flow processor.
            var target = Make<BoolTargetGameObject>(("_valueRef", new BoolValueRef(false)), ("_target", marker));
            Make<IsTriggerFlowPostProcessor>(("_process", flow), ("_processor", subFlow), ("_target", target));
            StartFsm(_fsm, _menu);
            // The marker is off before the flow runs, on while Sub sits in Intro, and off again
            // once Sub exits and Game is reached.
            Assert.False(marker.activeSelf);

            _fsm.Request(_game);
            RunUntil(() => sub.CurrentState == intro);
            Assert.True(marker.activeSelf);
            sub.Request(done);
            RunUntil(() => _fsm.CurrentState == _game);
            Assert.False(marker.activeSelf);
        }

        [Fact]
        public void WaitAndPerformHoldsTheFsmInAListedStateWhileItsProcessRuns()
        {
            // The processor waits until the machine is in a listed state (only Game, given through
            // the field named _stats), then runs the inner flow and requests End.
            var flag = Asset<BoolValue>("Flag", ("_value", false));
            var inner = Asset<FlowPostProcess>("Inner", ("_postProcessors", new List<FlowPostProcessor> { SetBool(flag, true) }));
            var hold = Asset<WaitAndPerformFlowProcessor>("Hold", ("_targetFSM", _fsm), ("_stats", new List<State> { _game }),
                ("_process", inner), ("_request", _end));
            StartFsm(_fsm, _menu);
            var wait = Asset<FlowPostProcess>("Flow", ("_postProcessors", new List<FlowPostProcessor> { hold })).PostProcess().StartAndWait();
            // Three frames in Menu pass without the inner flow running.
            Frames(3, Dt);
            Assert.False(flag.GetValue);
            // Entering Game releases the processor, and the flag is set by the time the flow ends.
            _fsm.Request(_game);
            RunUntil(() => wait.IsNullOrStopped());
            Assert.True(flag.GetValue);
            // The requested End follows.
            RunUntil(() => !_fsm.IsActive);
            Assert.Same(_end, _fsm.LatestExitState);
        }

        // ---- Monitoring and listeners ----

        [Fact]
        public void CanvasGroupIsLockedDuringTransitionsAndFsmPausePausesAll()
        {
            // With _disableInteractions set, the group is non-interactable while any transition
            // runs.
            var group = Make<CanvasGroup>();
            Make<TransitionsCanvasGroupController>(("_fsm", _fsm), ("_canvasGroup", group), ("_disableInteractions", true));
            Wait(1f, _fsm, _menuToGame);
            Wait(1f, _fsm, _gameToEnd);
            StartFsm(_fsm, _menu);
            // Waits out the entry transition before the first check.
            RunUntil(() => _fsm.CurrentTransition == null);
            Assert.True(group.interactable);
            _fsm.Request(_game);
            Frames(3, Dt);
            Assert.False(group.interactable);
            // One frame after Game is reached is allowed before the group is expected to be
            // interactable again.
            RunUntil(() => _fsm.CurrentState == _game);
            Frames(1, Dt);
            Assert.True(group.interactable);
            _fsm.Request(_end);
            Frames(3, Dt);
            Assert.False(group.interactable);
            // Waits both for inactivity and for no current transition, then one frame, before
            // expecting the unlock.
            RunUntil(() => !_fsm.IsActive && _fsm.CurrentTransition == null);
            Frames(1, Dt);
            Assert.True(group.interactable);

            // Pause(true) on a pause asset over two machines sets Paused on each of them.
            var other = NewFsm("Other", new[] { NewState("Idle", EStateType.Entry) });
            Asset<FsmPause>("Pause", ("_fsms", new List<FiniteStateMachine> { _fsm, other })).Pause(true);
            Assert.True(_fsm.Paused);
            Assert.True(other.Paused);
        }

        [Fact]
        public void ActivityListenerFollowsTheFsmActivityAndItsTransitions()
        {
            // Right after the listener is made, before the machine starts, the group is already
            // non-interactable.
            var group = Make<CanvasGroup>();
            Make<CanvasGroupFsmActivityListener>(("_fsm", _fsm), ("_group", group), ("_applyDuringTransitions", true), ("_controlInteractable", true));
            Assert.False(group.interactable);
            Wait(1f, _fsm, _menuToGame);
            StartFsm(_fsm, _menu);
            RunUntil(() => _fsm.CurrentTransition == null);
            Frames(1, Dt);
            // Active and between transitions, the group is interactable.
            Assert.True(group.interactable);
            _fsm.Request(_game);
            Frames(3, Dt);
            // During MenuToGame, with _applyDuringTransitions set, the group is non-interactable.
            Assert.False(group.interactable);
            RunUntil(() => _fsm.CurrentState == _game);
            _fsm.Request(_end);
            // After the machine ends, the group stays non-interactable.
            RunUntil(() => !_fsm.IsActive && _fsm.CurrentTransition == null);
            Frames(1, Dt);
            Assert.False(group.interactable);
        }

        // ---- Skip and fast-forward ----

        [Fact]
        public void FastModeSpeedsTimeUpByTheSkipScaleAndNormalModeRestoresIt()
        {
            // FastMode sets Time.timeScale to the skip scale of 4, and NormalMode sets it back to
            // 1.
            var skip = Asset<SkipTime>("Skip", ("_skipTimeScale", new FloatValueRef(4f)));
            skip.FastMode();
            Assert.Equal(4f, Time.timeScale);
            Assert.True(skip.IsInFastMode);
            skip.NormalMode();
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void SkipTimeRunRestartsInTheSavedModeAndEndsAtNormalSpeed()
        {
            // A 2 s wait wrapped in a SkipTransitionView that uses the skip asset.
            var skip = Asset<SkipTime>("Skip", ("_skipTimeScale", new FloatValueRef(4f)));
            var view = View<SkipTransitionView>(null, null, ("_view", Wait(2f)), ("_skipTime", skip));
            // Fast mode is set before the run, and the scale is still 4 two frames into it.
            skip.FastMode();
            var wait = view.Run().StartAndWait();
            Frames(2, Dt);
            Assert.Equal(4f, Time.timeScale);
            // Worked: 2 s at scale 4 takes 0.5 s of unscaled time, checked as 0.3 to 0.7; the
            // scale is 1 again afterwards.
            Assert.InRange(RunUntil(() => wait.IsNullOrStopped()), 0.3f, 0.7f);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void InstantModeEndsTheRoutinesTimedWaitWithinTheFrame()
        {
            // With _instant set, the 1.5 s wait is expected to end within the first frame, in
            // under 0.1 s of real time, with the scale back at 1.
            var skip = Asset<SkipTime>("Skip", ("_skipTimeScale", new FloatValueRef(3f)), ("_instant", new BoolValueRef(true)));
            var view = View<WaitOrSkipTransitionView>(null, null, ("_duration", new FloatValueRef(1.5f)), ("_skipTime", skip));
            skip.FastMode();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var wait = view.Run().StartAndWait();
            Frames(1, Dt);

            Assert.True(wait.IsNullOrStopped());
            Assert.True(watch.Elapsed.TotalSeconds < 0.1, watch.Elapsed.TotalSeconds.ToString());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void HoldingTheSkipInputBlendsTheSpeedWhileASkippableViewRuns()
        {
            // An analog right-trigger action feeds the skip input, and no fast mode is set in
            // code.
            var gamepad = UnityEngine.InputSystem.InputSystem.AddDevice<UnityEngine.InputSystem.Gamepad>();
            var action = new UnityEngine.InputSystem.InputAction("Skip", UnityEngine.InputSystem.InputActionType.Value, "<Gamepad>/rightTrigger");
            action.Enable();
            var input = new Rentetor.Tools.Inputs.InputActionValueRef();
            input.SetFixed(action);
            var skip = Asset<SkipTime>("Skip", ("_skipTimeScale", new FloatValueRef(4f)), ("_skipInput", input));
            var wait = View<SkipTransitionView>(null, null, ("_view", Wait(5f)), ("_skipTime", skip)).Run().StartAndWait();
            // With the trigger untouched, the scale stays 1.
            Frames(2, Dt);
            Assert.Equal(1f, Time.timeScale);

            // Worked: a trigger value of 0.5 blends between 1 and 4: 1 + (4 − 1) × 0.5 = 2.5,
            // compared to three decimals.
            StandIn.InputDriver.Set(gamepad.rightTrigger, 0.5f);
            Frames(1, Dt);
            Assert.Equal(2.5f, Time.timeScale, 3);
            // Releasing the trigger restores scale 1, and the asset no longer reports fast mode.
            StandIn.InputDriver.Release(gamepad.rightTrigger);
            Frames(1, Dt);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(skip.IsInFastMode);
            // Lets the 5 s wait finish at normal speed.
            RunUntil(() => wait.IsNullOrStopped());
        }

        // ---- Splash screen ----

        [Fact]
        public void SplashShowsEachSpriteForItsDurationOnce()
        {
            // Each sprite gets its own 4×4 texture and is added to the addressables catalog under
            // a new key; each reference holds only that key.
            var sprites = new List<Sprite>();
            var references = new List<UnityEngine.AddressableAssets.AssetReferenceAtlasedSprite>();
            for (int i = 0; i < 3; i++)
            {
                var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
                string key = StandIn.AddressablesCatalog.NewGuid();
                StandIn.AddressablesCatalog.Add(key, sprite);
                sprites.Add(sprite);
                references.Add(new UnityEngine.AddressableAssets.AssetReferenceAtlasedSprite(key));
            }
            // Two durations for three sprites: 2 s for the first and -1 for the second, with no
            // entry for the third.
            var durations = Asset<FloatListValue>("Durations", ("_value", new List<FloatValue>
                { Asset<FloatValue>("Two", ("_value", 2f)), Asset<FloatValue>("Unset", ("_value", -1f)) }));
            var spriteList = Asset<AssetReferenceAtlasedSpriteListValue>("Sprites", ("_value", references));
            var canvas = new GameObject("Splash");
            var group = canvas.AddComponent<CanvasGroup>();
            // A fade duration of 0 keeps fading from adding time to each sprite's span.
            var fade = Add<Rentetor.Tools.GUI.CanvasFade>(canvas, ("_canvasGroup", group), ("_fadeDuration", new FloatValueRef(0f)),
                ("_components", new List<Rentetor.Tools.GUI.CanvasFadeComponent>()));
            var image = new GameObject("Image");
            image.transform.SetParent(canvas.transform);
            image.AddComponent<Image>();
            // The splash writes each sprite into the Image's target, and its default duration is 3
            // s.
            var target = Add<SpriteTargetImage>(image, ("_valueRef", new SpriteValueRef(null)));
            var splash = View<SplashscreenTransition>(null, null, ("_splashDurationList", durations), ("_defaultDuration", new FloatValueRef(3f)),
                ("_sprites", spriteList), ("_canvasFade", fade), ("_spriteTarget", target));

            // Records spans in scaled time: while the same sprite stays, the last span's end moves
            // forward; a new non-null sprite opens a new span; null is skipped.
            var shown = new List<(Sprite sprite, float from, float to)>();
            var wait = splash.Run().StartAndWait();
            RunUntil(() =>
            {
                var sprite = target.GetValue();
                if (shown.Count > 0 && shown[shown.Count - 1].sprite == sprite)
                    shown[shown.Count - 1] = (sprite, shown[shown.Count - 1].from, Time.time);
                else if (sprite != null)
                    shown.Add((sprite, Time.time, Time.time));
                return wait.IsNullOrStopped();
            });
            // All three sprites show once, in order; the first lasts 2 s, and the second (-1) and
            // third (no entry) are expected at the 3 s default, each range allowing 0.4 s of
            // frames.
            Assert.Equal(sprites, shown.ConvertAll(s => s.sprite));
            Assert.InRange(shown[0].to - shown[0].from, 2f, 2.4f);
            Assert.InRange(shown[1].to - shown[1].from, 3f, 3.4f);
            Assert.InRange(shown[2].to - shown[2].from, 3f, 3.4f);
            // The target is cleared after the last sprite.
            Assert.Null(target.GetValue());

            // A second run ends within 0.25 s, showing no sprite again.
            Assert.InRange(RunRoutine(splash.Run()), 0f, 0.25f);
        }
    }
}
