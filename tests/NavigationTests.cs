/*
 * Tests the navigation framework end to end against one scene that the constructor rebuilds for
 * every test. The scene holds a gamepad, an EventSystem with a UI input module, a
 * NavigationManager whose start and stop actions are bound to the pad's start and select buttons,
 * and a proxy object tied to a PlayerInput. Each test drives that scene by pressing or tilting
 * gamepad controls and then advancing frames, and checks selections, logs and bound values. Helper
 * methods build logging targets, Navigables, directional rows, spatial spots and a one-state
 * machine, so that controller components can own contexts. Press and Move each use two frames, so
 * the asserts after them see both the press and the release.
 */
using System;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.FSM;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.Navigation;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using Rentetor.Tools.ValueTarget;
using Values;
using Xunit;

namespace Rentetor.Tests
{
    /// <summary>
    /// Jobs of the navigation framework: a scene built in code with an EventSystem, a
    /// PlayerInput with an InputSystemUIInputModule, a NavigationManager and its proxy, input given
    /// through the Input System stand-in, frames run by the stand-in host.
    /// </summary>
    public class NavigationTests : HostTest
    {
        /// <summary>
        /// Filled by the Target helper with entries like "TA:Select". Tests clear it after their
        /// setup, so the asserts compare only the events of the step under test, in the order they
        /// fired.
        /// </summary>
        private readonly List<string> _log = new List<string>();
        private readonly Gamepad _pad;
        private readonly EventSystem _eventSystem;
        private readonly InputSystemUIInputModule _module;
        private readonly NavigationManager _manager;
        private readonly GameObject _proxy;

        public NavigationTests()
        {
            // Called before the scene is built, so errors raised while the components are created
            // also land in _errors, which most tests assert is empty at the end.
            CaptureErrors();
            // Every input in these tests goes through this device's controls. No real hardware is
            // involved.
            _pad = InputSystem.AddDevice<Gamepad>();
            var system = new GameObject("EventSystem");
            _eventSystem = system.AddComponent<EventSystem>();
            _module = system.AddComponent<InputSystemUIInputModule>();
            // Gives the module its submit, cancel and move actions. The override test later keeps
            // this submit reference and checks that the same reference is restored.
            _module.AssignDefaultActions();
            // The PlayerInput is linked to the module. A later test shows that a PlayerInput
            // without this link makes the manager use the scene's EventSystem instead.
            var player = Make<PlayerInput>(("m_UIInputModule", _module));
            // The manager is built as an asset with logging off. Start is bound to the pad's start
            // button and stop to its select button, and both are wrapped by Fixed.
            _manager = Asset<NavigationManager>("", ("_log", false),
                ("_startNavigation", Fixed(new InputAction("Start", InputActionType.Button, "<Gamepad>/start"))),
                ("_stopNavigation", Fixed(new InputAction("Stop", InputActionType.Button, "<Gamepad>/select"))));
            // The proxy GameObject is what the EventSystem has selected while navigation is
            // started, not the navigable the context has selected.
            _proxy = Make<NavigationManagerProxy>(("_manager", _manager), ("_player", player)).gameObject;
        }

        // ---- building the scene ----

        private static InputActionValueRef Fixed(InputAction action)
        {
            // Every bare InputAction handed to a component in this file is wrapped here, with
            // SelfEnable set on the reference.
            var valueRef = new InputActionValueRef { SelfEnable = true };
            valueRef.SetFixed(action);
            return valueRef;
        }

        /// <summary>
        /// A full click takes two frames: one with the control held down and one after it is
        /// released. Handlers that react on either edge have therefore run before the caller makes
        /// its assertions.
        /// </summary>
        private void Press(InputControl control)
        {
            InputDriver.Press(control);
            Frames(1);
            InputDriver.Release(control);
            Frames(1);
        }

        // A started navigation with one controller's context, past the start cooldown.
        private NavigationContext Start()
        {
            // The context is requested before the start press. The first test shows that such a
            // context stays suspended until navigation starts.
            var context = _manager.RequestContext(new Controller());
            Press(_pad.startButton);
            // These extra frames take the test past the start cooldown.
            // SubmitIsIgnoredForTheStartCooldownFrames shows that a submit pressed right after
            // start is dropped.
            Frames(2);
            return context;
        }

        // A GameObject whose EventSystem select, deselect, submit and cancel are written to _log.
        private GameObject Target(string name)
        {
            var go = new GameObject(name);
            var trigger = go.AddComponent<EventTrigger>();
            // Only these four event types are logged. Move events are not recorded, so tests
            // observe moves through context.Selected.
            foreach (var type in new[] { EventTriggerType.Select, EventTriggerType.Deselect, EventTriggerType.Submit, EventTriggerType.Cancel })
            {
                var entry = new EventTrigger.Entry { eventID = type };
                // A foreach loop variable is new on each pass in C#, so each entry's lambda logs
                // its own event type rather than the last one.
                entry.callback.AddListener(_ => _log.Add(name + ":" + type));
                trigger.triggers.Add(entry);
            }
            return go;
        }

        // A Navigable under parent that sends its select, submit and cancel to target.
        private static Navigable Nav(string name, Transform parent = null, GameObject target = null)
        {
            // worldPositionStays is false, and a null parent leaves the object at the scene root.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            // With _sendSelect on, selecting the navigable forwards Select and Deselect to the
            // target. The "TA:Deselect", "TB:Select" log asserted later depends on this.
            return Add<Navigable>(go, ("_target", new GameObjectValueRef(target)), ("_sendSelect", true));
        }

        /// <summary>
        /// The ref starts false. Tests give this getter to a component as its target and read
        /// GetValue to see what the component wrote.
        /// </summary>
        private static BoolTargetGetter Bool()
            => Make<BoolTargetGetter>(("_valueRef", new BoolValueRef(false)));

        /// <summary>
        /// The stick is recentred after each tilt, so every Move call starts from rest and produces
        /// one tilt followed by one release.
        /// </summary>
        private void Move(Vector2 vector)
        {
            InputDriver.Move(_pad.leftStick, vector);
            Frames(1);
            InputDriver.Move(_pad.leftStick, Vector2.zero);
            Frames(1);
        }

        // ---- navigation mode on and off ----

        [Fact]
        public void StartActionTurnsNavigationOnAndStopSuspendsTheContexts()
        {
            var context = _manager.RequestContext(new Controller());
            // A context requested before navigation starts is suspended.
            Assert.True(context.IsSuspended);

            Press(_pad.startButton);
            Assert.True(_manager.IsStarted);
            Assert.True(_eventSystem.sendNavigationEvents);
            // While navigation is started, the EventSystem selects the proxy, not any navigable.
            Assert.Same(_proxy, _eventSystem.currentSelectedGameObject);
            Assert.True(_manager.IsActive);
            Assert.False(context.IsSuspended);

            // The select button is bound to the stop action. Stopping clears the EventSystem
            // selection and suspends the context again.
            Press(_pad.selectButton);
            Assert.False(_manager.IsStarted);
            Assert.Null(_eventSystem.currentSelectedGameObject);
            Assert.True(context.IsSuspended);
            Assert.Empty(_errors);
        }

        [Fact]
        public void SubmitIsIgnoredForTheStartCooldownFrames()
        {
            var context = _manager.RequestContext(new Controller());
            var button = new GameObject("Button").AddComponent<UnityEngine.UI.Button>();
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);
            // The context selects the navigable before start, so the first submit after start
            // already has a target.
            context.Select(Nav("N", null, button.gameObject));

            // The start button is pressed and left down for a single frame. It is not released
            // until the Press call that follows.
            InputDriver.Press(_pad.startButton);
            Frames(1);
            Press(_pad.buttonSouth);
            // The first submit falls inside the cooldown and is dropped. The second one clicks, so
            // the count goes 0 and then 1.
            Assert.Equal(0, clicks);
            Press(_pad.buttonSouth);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void SelectingTheProxyBeforeAnyContextExistsMakesLaterContextsActive()
        {
            Press(_pad.startButton);
            // The proxy is selected by hand after start, while the manager has no context yet.
            _eventSystem.SetSelectedGameObject(_proxy);
            Assert.True(_manager.IsActive);
            // A context requested after that is active straight away, without another start press.
            Assert.True(_manager.RequestContext(new Controller()).IsActive);
            Assert.Empty(_errors);
        }

        [Fact]
        public void ActivationIsRefusedWhileTheImeIsOnAndSkippingIsAsked()
        {
            // Skipping while the IME is on is enabled here. Composition mode is then set to On, so
            // the start press must be refused.
            Set(_manager, ("_skipIMOOn", new BoolValueRef(true)));
            var context = _manager.RequestContext(new Controller());
            _module.input.imeCompositionMode = IMECompositionMode.On;

            Press(_pad.startButton);
            Assert.False(_manager.IsStarted);
            Assert.Null(_eventSystem.currentSelectedGameObject);
            // Nothing starts, so the EventSystem has no selection and the context stays suspended.
            Assert.True(context.IsSuspended);
        }

        [Fact]
        public void APlayerWithoutAUiInputModuleFallsBackToTheCurrentEventSystem()
        {
            // A second manager is built whose PlayerInput has no UI input module.
            var manager = Asset<NavigationManager>("", ("_log", false));
            Make<NavigationManagerProxy>(("_manager", manager), ("_player", Make<PlayerInput>()));
            // The manager resolves to the only EventSystem in the scene, the one the constructor
            // built.
            Assert.Same(_eventSystem, manager.EventSystem);
        }

        // ---- the context ----

        [Fact]
        public void ContextSelectsPushesAndPopsWithMessagesInOrder()
        {
            var context = Start();
            var a = Nav("A", null, Target("TA"));
            var b = Nav("B", null, Target("TB"));
            var groupIn = Bool();
            // The group's _isNavigateIn getter is read below to see whether the group is on the
            // stack.
            var group = Add<DirectionNavigableGroup>(new GameObject("G"), ("_isNavigateIn", groupIn));
            context.Select(a);
            // The log is cleared so the first selection of A is not part of the compared log.
            _log.Clear();

            // Select returns true. Moving the selection from A to B deselects TA before selecting
            // TB.
            Assert.True(context.Select(b));
            Assert.Equal(new[] { "TA:Deselect", "TB:Select" }, _log);
            Assert.Same(b, context.Selected);

            context.Push(group);
            Assert.True(context.StackContains(group));
            // Pushing the group sets its bound value to true, and popping it sets the value back
            // to false.
            Assert.True(groupIn.GetValue());
            // Pop returns the group it removed.
            Assert.Same(group, context.Pop(group));
            Assert.False(context.StackContains(group));
            Assert.False(groupIn.GetValue());
            Assert.Empty(_errors);
        }

        [Fact]
        public void OnlyTheFirstUseOfAnEventCountsAndAnInactiveContextRefusesIt()
        {
            var context = Start();
            // ResetUse clears the used flag. The first Use then claims the event and returns true,
            // and a second Use returns false.
            context.ResetUse();
            Assert.True(context.Use());
            Assert.False(context.Use());

            // After stop the context is inactive. Use then returns false, yet IsUsed reads true,
            // so refusing still marks the event as used.
            Press(_pad.selectButton);
            context.ResetUse();
            Assert.False(context.Use());
            Assert.True(context.IsUsed);
        }

        [Fact]
        public void AxisMatchesOnlyWhenTheMoveLeansOnIt()
        {
            var context = Start();
            // With moveVector (1, 0.5), the x part is the larger one. Right therefore matches with
            // axis 1, and up does not match.
            using (context.SetEventData(new AxisEventData(_eventSystem) { moveVector = new Vector2(1f, 0.5f) }, null))
            {
                Assert.True(context.TryGetAxis(Vector2.right, out var axis));
                Assert.Equal(1f, axis);
                Assert.False(context.TryGetAxis(Vector2.up, out _));
            }
            // With (1, 1) neither part is larger, so the move does not lean toward right and
            // nothing matches.
            using (context.SetEventData(new AxisEventData(_eventSystem) { moveVector = new Vector2(1f, 1f) }, null))
                Assert.False(context.TryGetAxis(Vector2.right, out _));
            // Once the using block has disposed the event data, there is no move left to match.
            Assert.False(context.TryGetAxis(Vector2.right, out _));
        }

        [Fact]
        public void SubmitOnReleaseSendsSubmitDownThenSubmitWhenTheButtonIsReleased()
        {
            // Submit on release is enabled, so the press and the release of the submit button are
            // handled separately.
            Set(_manager, ("_submitOnRelease", new BoolValueRef(true)));
            var context = Start();
            var down = Bool();
            var button = Add<Rentetor.Tools.GUI.LButton>(new GameObject("Button"), ("_buttonDownState", down));
            int clicks = 0;
            button.ListenClick(() => clicks++, true);
            context.Select(Nav("N", null, button.gameObject));

            // The button is held for three frames without a release. The down state turns true,
            // but no click happens yet.
            InputDriver.Press(_pad.buttonSouth);
            Frames(3);
            Assert.True(down.GetValue());
            Assert.Equal(0, clicks);

            // One frame after the release, the click fires once and the down state goes back to
            // false.
            InputDriver.Release(_pad.buttonSouth);
            Frames(1);
            Assert.Equal(1, clicks);
            Assert.False(down.GetValue());
            Assert.Empty(_errors);
        }

        // ---- controllers owning a context ----

        private sealed class StateListener : AStateControllerListener
        {
        }

        // A state machine with one entry state; Enter runs it so the state's controllers wake.
        private static (FiniteStateMachine fsm, State state) Machine()
        {
            // A CoroutineRunner is placed in the scene before the state machine assets are built.
            new GameObject("Runner").AddComponent<CoroutineRunner>();
            // This state is the machine's entry state.
            var state = Asset<State>("", ("_type", EStateType.Entry));
            // The transition has an empty _from list and leads to the entry state, so the machine
            // can enter that state.
            var enter = Asset<Transition>("", ("_from", new List<State>()), ("_to", state));
            var fsm = Asset<FiniteStateMachine>("", ("_states", new List<State> { state }), ("_transitions", new List<Transition> { enter }));
            return (fsm, state);
        }

        private static void Enter((FiniteStateMachine fsm, State state) machine)
        {
            // InitFSM starts the machine at the entry state. The three frames give the state's
            // controllers time to wake before the caller makes its assertions.
            Make<InitFSM>(("_fsm", machine.fsm), ("_entryState", machine.state));
            Frames(3);
        }

        private T StateOwner<T>((FiniteStateMachine fsm, State state) machine, params (string, object)[] fields) where T : StateController
        {
            var go = new GameObject(typeof(T).Name);
            go.AddComponent<StateListener>();
            // The caller's fields come first, followed by the machine, its state and the shared
            // manager.
            var list = new List<(string, object)>(fields) { ("_fsm", machine.fsm), ("_state", machine.state), ("_manager", _manager) };
            return Add<T>(go, list.ToArray());
        }

        [Fact]
        public void StateActivationCreatesAContextWithTheFirstNavigableSelected()
        {
            // Navigation is started before the machine is entered, so the context the controller
            // creates is active immediately.
            Press(_pad.startButton);
            var machine = Machine();
            var first = Nav("First", null, Target("TF"));
            var controller = StateOwner<NavigationStateController>(machine, ("_firstSelected", new NavigableValueRef(first)));
            // The controller has no context until its state is entered.
            Assert.Null(controller.Context);

            Enter(machine);
            Assert.NotNull(controller.Context);
            Assert.Same(first, controller.Context.Selected);
            Assert.True(controller.Context.IsActive);
            // The EventSystem still has the proxy selected, while the context has the first
            // navigable selected.
            Assert.Same(_proxy, _eventSystem.currentSelectedGameObject);
            Assert.Empty(_errors);
        }

        [Fact]
        public void AStateControllerReselectsItsFirstNavigableWhenTheSelectionIsDestroyed()
        {
            Press(_pad.startButton);
            var machine = Machine();
            var first = Nav("First", null, Target("TF"));
            var controller = StateOwner<NavigationStateController>(machine, ("_firstSelected", new NavigableValueRef(first)));
            Enter(machine);
            var other = Nav("Other", null, Target("TO"));
            controller.Context.Select(other);

            // Destroy takes effect at the end of the frame. The two frames that follow give the
            // controller time to notice the missing selection and reselect First.
            UnityEngine.Object.Destroy(other.gameObject);
            Frames(2);
            Assert.Same(first, controller.Context.Selected);
        }

        [Fact]
        public void AContextRestoredFromTheSharedSlotIsNotHandedOutAgainWhileStillInTheSlot()
        {
            var slot = Asset<NavigationContextReference>("Slot");
            var go = new GameObject("Controller");
            go.AddComponent<StateListener>();
            // Activation is not delayed, and the context is saved between states into the shared
            // slot.
            Add<NavigationStateController>(go, ("_manager", _manager), ("_delayActivation", new BoolValueRef(false)),
                ("_saveContextBetweenState", true), ("_sharedSavedContext", slot), ("_firstSelected", new NavigableValueRef(Nav("First"))));
            // Disabling and enabling the GameObject puts the context through the shared slot and
            // back again.
            go.SetActive(false);
            go.SetActive(true);

            var other = _manager.RequestContext(new Controller());
            // A context requested afterwards must not be the one that is still held by the slot.
            Assert.NotSame(other, slot.Object);
        }

        [Fact]
        public void ATabActionOfMinusOneSelectsAndSubmitsThePreviousTab()
        {
            Press(_pad.startButton);
            var machine = Machine();
            var tab = new InputAction("Tab", InputActionType.Value);
            // A 1DAxis composite: the left shoulder gives -1 and the right shoulder gives +1.
            tab.AddCompositeBinding("1DAxis").With("Negative", "<Gamepad>/leftShoulder").With("Positive", "<Gamepad>/rightShoulder");
            // Only Previous is built with Target, so only its events reach _log.
            var previous = Target("Previous").AddComponent<UnityEngine.UI.Button>();
            var next = new GameObject("Next").AddComponent<UnityEngine.UI.Button>();
            var clicks = new List<string>();
            previous.onClick.AddListener(() => clicks.Add("previous"));
            next.onClick.AddListener(() => clicks.Add("next"));
            var controller = StateOwner<NavigationTabStateController>(machine,
                ("_inputAction", Fixed(tab)),
                ("_previous", new NavigableValueRef(Nav("P", null, previous.gameObject))),
                ("_next", new NavigableValueRef(Nav("N", null, next.gameObject))));
            Enter(machine);
            Assert.True(controller.Context.IsActive);

            Press(_pad.leftShoulder);
            Assert.Equal(new[] { "previous" }, clicks);
            // A tab value of -1 selects Previous, submits it and then deselects it, in that order.
            // After that the context has nothing selected.
            Assert.Equal(new[] { "Previous:Select", "Previous:Submit", "Previous:Deselect" }, _log);
            Assert.Null(controller.Context.Selected);

            // A tab value of +1 clicks Next, so the clicks list grows to "previous", "next".
            Press(_pad.rightShoulder);
            Assert.Equal(new[] { "previous", "next" }, clicks);
            Assert.Empty(_errors);
        }

        // ---- leaf navigables ----

        [Fact]
        public void SubmitOnASelectedNavigableClicksItsButtonAndUsesTheEvent()
        {
            var context = Start();
            var button = new GameObject("Button").AddComponent<UnityEngine.UI.Button>();
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);
            var submitted = Bool();
            // The _isSubmit getter is given to the navigable, so the test can see that submit was
            // reached.
            context.Select(Set(Nav("N", null, button.gameObject), ("_isSubmit", submitted)));
            // The trigger sits on the proxy because the EventSystem sends submit to its selected
            // object. It records whether the navigable marked the event as used.
            var seen = _proxy.AddComponent<EventTrigger>();
            bool used = false;
            var entry = new EventTrigger.Entry { eventID = EventTriggerType.Submit };
            entry.callback.AddListener(data => used = data.used);
            seen.triggers.Add(entry);

            Press(_pad.buttonSouth);
            Assert.Equal(1, clicks);
            Assert.True(used);
            Assert.True(submitted.GetValue());
            Assert.Empty(_errors);
        }

        [Fact]
        public void SubmitReachesOnlyTheSelectedNavigable()
        {
            var context = Start();
            var other = Nav("Other", null, Target("TO"));
            context.Select(Nav("N", null, Target("TN")));
            // Other is only pushed on the stack, not selected, so the submit must not reach it.
            context.Push(other);
            _log.Clear();

            Press(_pad.buttonSouth);
            Assert.Equal(new[] { "TN:Submit" }, _log);
        }

        [Fact]
        public void AProxyInAGroupStandsForTheNavigableItPointsAt()
        {
            var outside = Nav("Outside");
            var go = new GameObject("Row");
            // The children are added while Row is inactive, and the object is activated only at
            // the end.
            go.SetActive(false);
            var row = go.AddComponent<DirectionNavigableGroup>();
            var a = Nav("A", go.transform);
            var proxy = new GameObject("Proxy");
            proxy.transform.SetParent(go.transform, false);
            Add<NavigableProxy>(proxy, ("_target", new NavigableValueRef(outside)));
            go.SetActive(true);

            // The proxy child counts as the navigable it points to. Items therefore lists A and
            // then Outside, in child order.
            Assert.Equal(new INavigable[] { a, outside }, row.Items);
        }

        private sealed class RecordingPlatform : Rentetor.Tools.Platforms.TextInputPlatform
        {
            /// <summary>
            /// Every request the field sends is recorded here, in order.
            /// </summary>
            public readonly List<ITextInputRequest> requests = new List<ITextInputRequest>();

            protected override bool RequestTextInput(ITextInputRequest request, out ITextInput input)
            {
                requests.Add(request);
                // The method returns true with no input object. Only the request itself is
                // checked.
                input = null;
                return true;
            }
        }

        [Fact]
        public void SubmitOnATextInputOpensItsFieldAndAsksThePlatformWithoutAKeyboard()
        {
            var context = Start();
            var platform = ScriptableObject.CreateInstance<RecordingPlatform>();
            var go = new GameObject("Name", typeof(RectTransform));
            var field = go.AddComponent<TMPro.TMP_InputField>();
            // The field's current text is what the test expects to see as the request's
            // placeholder.
            field.text = "Ada";
            var input = Add<NavigableTextInput>(go, ("_inputField", field), ("_textInputPlatform", platform));
            context.Select(input);

            Press(_pad.buttonSouth);
            // The request is the NavigableTextInput itself, and it is sent exactly once.
            Assert.Same(input, Assert.Single(platform.requests));
            Assert.Equal("Ada", platform.requests[0].PlaceholderText);
            Assert.Empty(_errors);
        }

        // ---- directional groups ----

        private DirectionNavigableGroup Row(string name, Transform parent, bool loop, out Navigable[] items, params string[] names)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            // The row is built inactive and activated after its items are added, like the Row in
            // the proxy test.
            go.SetActive(false);
            // The row runs to the right, and wrapping around at the end depends on loop.
            var group = Set(go.AddComponent<DirectionNavigableGroup>(), ("_direction", new Vector2ValueRef(Vector2.right)), ("_loop", new BoolValueRef(loop)));
            // Each item logs through a target named after it with a T in front. For example, names
            // A and B give targets TA and TB.
            items = Array.ConvertAll(names, n => Nav(n, go.transform, Target("T" + n)));
            go.SetActive(true);
            return group;
        }

        [Fact]
        public void MoveAlongAGroupSelectsTheNextItemAndLoopsOnlyWhenAsked()
        {
            var context = Start();
            var row = Row("Row", null, false, out var items, "A", "B", "C");
            context.Push(row);
            context.Select(items[1]);

            // Starting at B, a move right selects C, and C is recorded as the last selection in
            // the row.
            Move(Vector2.right);
            Assert.Same(items[2], context.Selected);
            Assert.True(context.TryGetLastSelected(row, out var last));
            Assert.Same(items[2], last);

            // C is the last item and loop is off, so the selection stays on C.
            Move(Vector2.right);
            Assert.Same(items[2], context.Selected);

            // With loop turned on, a move right from C wraps around to A.
            Set(row, ("_loop", new BoolValueRef(true)));
            Move(Vector2.right);
            Assert.Same(items[0], context.Selected);
            Assert.Empty(_errors);
        }

        [Fact]
        public void AMoveOffTheEndOfAGroupFallsThroughToTheGroupBelow()
        {
            var context = Start();
            var outer = Row("Outer", null, false, out var outerItems, "D");
            var inner = Row("Inner", outer.transform, false, out var items, "A", "B", "C");
            // Making Inner the first child puts it ahead of D, so outer.Items is Inner and then D.
            inner.transform.SetAsFirstSibling();
            Assert.Equal(new INavigable[] { inner, outerItems[0] }, outer.Items);
            context.Push(outer);
            context.Push(inner);
            context.Select(items[2]);

            // Moving right from C runs off the end of Inner. Inner is popped and the move goes on
            // in Outer, where it selects D.
            Move(Vector2.right);
            Assert.Same(outerItems[0], context.Selected);
            Assert.False(context.StackContains(inner));
            Assert.True(context.StackContains(outer));
        }

        [Fact]
        public void SelectingAPassiveGroupOpensItOnItsFirstItem()
        {
            var context = Start();
            var row = Row("Row", null, false, out var items, "A", "B");
            // Selecting a passive group pushes it onto the stack and selects its first item, A.
            context.Select(row);
            Assert.True(context.StackContains(row));
            Assert.Same(items[0], context.Selected);
        }

        [Fact]
        public void AnActiveGroupOpensOnSubmitAndClosesOnCancel()
        {
            var context = Start();
            var row = Row("Row", null, false, out var items, "A", "B");
            Set(row, ("_activeNavigation", new BoolValueRef(true)));
            // An active group stays selected as a single item and is not pushed onto the stack.
            context.Select(row);
            Assert.Same(row, context.Selected);
            Assert.False(context.StackContains(row));

            // Submit (the south button) opens the group on its first item.
            Press(_pad.buttonSouth);
            Assert.True(context.StackContains(row));
            Assert.Same(items[0], context.Selected);

            // Cancel (the east button) pops the group and selects the group itself again.
            Press(_pad.buttonEast);
            Assert.False(context.StackContains(row));
            Assert.Same(row, context.Selected);
            Assert.Empty(_errors);
        }

        private sealed class Picker : MonoBehaviour, INavigableGroupSelected
        {
            public INavigable pick;

            /// <summary>
            /// Always returns the same pick, whatever the context or the current selection.
            /// </summary>
            public bool TryGetSelected(NavigationContext context, ref INavigable selected)
            {
                selected = pick;
                return true;
            }
        }

        [Fact]
        public void AProviderPickOutsideTheGroupKeepsTheRememberedItem()
        {
            var context = Start();
            var row = Row("Row", null, false, out var items, "A", "B");
            // The picker offers a navigable that is not inside the row.
            row.gameObject.AddComponent<Picker>().pick = Nav("Outside");
            context.RegisterLastSelected(row, items[1]);

            // The item registered as last selected (B) is kept instead of the picker's pick, which
            // lies outside the row.
            Assert.True(context.TryGetLastSelected(row, out var last));
            Assert.Same(items[1], last);
        }

        [Fact]
        public void AnIgnoreGroupHidesItsChildrenFromTheEnclosingGroup()
        {
            var go = new GameObject("Row");
            go.SetActive(false);
            var row = go.AddComponent<DirectionNavigableGroup>();
            var a = Nav("A", go.transform);
            var ignore = new GameObject("Ignore");
            ignore.transform.SetParent(go.transform, false);
            ignore.AddComponent<IgnoreNavigableGroup>();
            // X sits under the IgnoreNavigableGroup, so Row's Items does not include it.
            Nav("X", ignore.transform);
            var b = Nav("B", go.transform);
            go.SetActive(true);

            Assert.Equal(new INavigable[] { a, b }, row.Items);
        }

        // ---- spatial navigation ----

        // A navigable with a 10x10 rect centred at the given world position.
        private static Navigable Spot(string name, Transform parent, Vector2 position)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(10f, 10f);
            // The rect is 10 by 10 and centred on its position. A spot at (100, 50) therefore
            // covers the world rect (95, 45, 10, 10).
            go.transform.position = position;
            return Add<Navigable>(go);
        }

        [Fact]
        public void AMoveInAWorldGroupPicksTheNearestItemInThatDirection()
        {
            var context = Start();
            var go = new GameObject("World", typeof(RectTransform));
            go.SetActive(false);
            // Loop is off, so a move with no item in its direction has nowhere to go.
            var world = Set(go.AddComponent<WorldNavigableGroup>(), ("_loop", new BoolValueRef(false)));
            var source = Spot("Source", go.transform, Vector2.zero);
            var right = Spot("Right", go.transform, new Vector2(100f, 0f));
            Spot("Up", go.transform, new Vector2(0f, 100f));
            go.SetActive(true);
            context.Push(world);
            context.Select(source);

            // Right lies at (100, 0) and Up at (0, 100). A move right picks Right.
            Move(Vector2.right);
            Assert.Same(right, context.Selected);

            // Nothing lies further right and loop is off, so the selection stays on Right.
            Move(Vector2.right);
            Assert.Same(right, context.Selected);
            Assert.Empty(_errors);
        }

        [Fact]
        public void MoveDirectionIgnoresTheDeadZoneAndGivesTiesToTheVerticalAxis()
        {
            // (0.05, 0) falls inside the dead zone and gives None.
            Assert.Equal(MoveDirection.None, new Vector2(0.05f, 0f).DetermineMoveDirection());
            // (1, 1) is a tie between the axes, which goes to the vertical axis, so the result is
            // Up.
            Assert.Equal(MoveDirection.Up, new Vector2(1f, 1f).DetermineMoveDirection());
            // In (-1, 0.5) the x part is larger, so the result is Left. In (0.5, -1) the y part is
            // larger, so the result is Down.
            Assert.Equal(MoveDirection.Left, new Vector2(-1f, 0.5f).DetermineMoveDirection());
            Assert.Equal(MoveDirection.Down, new Vector2(0.5f, -1f).DetermineMoveDirection());
        }

        [Fact]
        public void EachLinkOfARentetorTextBecomesANavigable()
        {
            var context = Start();
            var go = new GameObject("Text", typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(1000f, 100f);
            go.SetActive(false);
            var tmp = go.AddComponent<TMPro.TextMeshProUGUI>();
            // The text component is given the TMP label before the links group reads from it.
            var text = Set(go.AddComponent<Rentetor.Tools.RentetorText>(), ("_tmp", tmp));
            var group = Set(go.AddComponent<RentetorTextLinksNavigableGroup>(), ("_text", text));
            go.SetActive(true);
            // The string has two links, "left" and "right", and each of them becomes one item of
            // the group.
            text.SetText("Go <link=left>west</link> or <link=right>east</link> now.");

            var items = group.Items;
            Assert.Equal(2, items.Count);
            Assert.All(items, item => Assert.True(item.IsInteractable));
            // Both link items report the text's own GameObject, because the links have no objects
            // of their own.
            Assert.All(items, item => Assert.Same(go, item.gameObject));
            // The second item's link number 0 is its own link, the one named "right".
            Assert.True(((Rentetor.Tools.GUI.Popups.IPopupTrigger)items[1]).TryGetLink(0, out var link));
            Assert.Equal("right", link.link);

            context.Push(group);
            context.Select(items[0]);
            context.Log("on a link");
            // Moving right from the first link selects the second one.
            Move(Vector2.right);
            Assert.Same(items[1], context.Selected);
            Assert.Empty(_errors);
        }

        [Fact]
        public void AnAxisDirectionSelectsTheClosestNavigableOfItsGroupWithinFortyFiveDegrees()
        {
            // Navigation is not started in this test, so navigation events are turned on directly
            // on the EventSystem.
            _eventSystem.sendNavigationEvents = true;
            var go = new GameObject("Group", typeof(RectTransform));
            go.AddComponent<NavigationGroup>();
            GameObject Cell(string name, Vector2 position)
            {
                var cell = new GameObject(name, typeof(RectTransform));
                cell.transform.SetParent(go.transform, false);
                ((RectTransform)cell.transform).sizeDelta = new Vector2(10f, 10f);
                cell.transform.position = position;
                cell.AddComponent<NavigableAxisDirection>();
                return cell;
            }
            var source = Cell("Source", Vector2.zero);
            var right = Cell("Right", new Vector2(100f, 0f));
            // Diagonal lies 100 units away, as far as Right, but atan(80/60) is about 53 degrees.
            // That is outside the 45 degree limit for a move right, so it is not chosen.
            Cell("Diagonal", new Vector2(60f, 80f));
            _eventSystem.SetSelectedGameObject(source);
            Frames(1);

            Move(Vector2.right);
            Assert.Same(right, _eventSystem.currentSelectedGameObject);
            Move(Vector2.left);
            Assert.Same(source, _eventSystem.currentSelectedGameObject);
            // There is no cell below Source, so a move down leaves the selection where it is.
            Move(Vector2.down);
            Assert.Same(source, _eventSystem.currentSelectedGameObject);
        }

        // ---- listeners ----

        [Fact]
        public void ANavigableTargetBoolIsTrueWhileItsGroupIsPushedOnAnActiveContext()
        {
            var context = Start();
            var row = Row("Row", null, false, out _, "A");
            var shown = Bool();
            Make<NavigableTargetBool>(("_valueRef", new NavigableValueRef(row)), ("_manager", _manager), ("_target", shown));
            // The row is not on any stack yet, so the value is false.
            Assert.False(shown.GetValue());

            context.Push(row);
            Assert.True(shown.GetValue());

            context.Pop(row);
            Assert.False(shown.GetValue());

            context.Push(row);
            // The stop action makes the value false even though the row is still pushed.
            Press(_pad.selectButton);
            Assert.False(shown.GetValue());
            Assert.Empty(_errors);
        }

        // ---- extra actions ----

        [Fact]
        public void AShortcutActionSubmitsItsButtonWhileItsNavigableIsSelected()
        {
            var context = Start();
            var button = Make<Rentetor.Tools.GUI.LButton>();
            int clicks = 0;
            button.ListenClick(() => clicks++, true);
            var menu = Nav("Menu", null, Target("TM"));
            Make<NavigableInputActionListener>(("_valueRef", new NavigableValueRef(menu)), ("_manager", _manager),
                ("_inputAction", Fixed(new InputAction("Shortcut", InputActionType.Button, "<Gamepad>/buttonNorth"))), ("_receiver", button));

            // While Menu is not selected, the shortcut does nothing.
            Press(_pad.buttonNorth);
            Assert.Equal(0, clicks);

            context.Select(menu);
            Press(_pad.buttonNorth);
            Assert.Equal(1, clicks);

            // After the selection is cleared, the shortcut stops working again, so the click count
            // stays at 1.
            context.ClearSelect();
            Press(_pad.buttonNorth);
            Assert.Equal(1, clicks);
            Assert.Empty(_errors);
        }

        [Fact]
        public void AnOverrideSwapsTheSubmitActionWhileListeningAndRestoresItAfter()
        {
            var context = Start();
            // The module's original submit reference is kept so it can be checked after the
            // override ends.
            var submit = _module.submit;
            var alternative = new InputAction("Alternative", InputActionType.Button, "<Gamepad>/buttonWest");
            var field = Target("TF");
            var navigable = Nav("Field", null, field);
            Make<NavigableOverrideInputField>(("_valueRef", new NavigableValueRef(navigable)), ("_manager", _manager), ("_overrideInput", Fixed(alternative)));

            context.Select(navigable);
            // While the navigable is selected, the module's submit action is the alternative
            // action bound to the west button.
            Assert.Same(alternative, _module.submit.action);
            _log.Clear();
            // The west button now submits to the selected field's target.
            Press(_pad.buttonWest);
            Assert.Equal(new[] { "TF:Submit" }, _log);

            context.ClearSelect();
            // Clearing the selection brings back the very same submit reference that was kept
            // before.
            Assert.Same(submit, _module.submit);
            Assert.Empty(_errors);
        }

        // ---- views ----

        [Fact]
        public void TheSelectionFrameFollowsTheSelectedNavigablesRect()
        {
            Press(_pad.startButton);
            var frame = new GameObject("Frame", typeof(RectTransform));
            var slave = frame.AddComponent<Rentetor.Tools.GUI.RectSlave>();
            Make<NavigationSelectionView>(("_manager", _manager), ("_selectorSlave", slave));
            var first = Spot("First", null, Vector2.zero);
            var second = Spot("Second", null, new Vector2(100f, 50f));
            var machine = Machine();
            var controller = StateOwner<NavigationStateController>(machine, ("_firstSelected", new NavigableValueRef(first)));
            Enter(machine);
            // First is centred at the origin, so the frame covers (-5, -5) to (5, 5).
            Assert.Equal(new Rect(-5f, -5f, 10f, 10f), Rentetor.Tools.RectTransformExtensions.GetWorldRect(slave.RectTransform));

            controller.Context.Select(second);
            // Second is centred at (100, 50), so the frame moves to (95, 45, 10, 10).
            Assert.Equal(new Rect(95f, 45f, 10f, 10f), Rentetor.Tools.RectTransformExtensions.GetWorldRect(slave.RectTransform));
            Assert.Empty(_errors);
        }

        // ---- EventSystem helpers ----

        [Fact]
        public void AMoveOnASelectedSliderStepsItsValueAlongItsAxisOnly()
        {
            var slider = new GameObject("Slider").AddComponent<UnityEngine.UI.Slider>();
            slider.value = 0.5f;
            // The step is 0.1. Values are compared to four decimal places, so small float error
            // does not fail the asserts.
            var handle = Make<SliderNavigation>(("_slider", slider), ("_valueRef", new FloatValueRef(0.1f)));
            _eventSystem.sendNavigationEvents = true;
            _eventSystem.SetSelectedGameObject(handle.gameObject);
            Frames(1);

            // Right raises the value from 0.5 to 0.6, and left brings it back to 0.5.
            Move(Vector2.right);
            Assert.Equal(0.6f, slider.value, 4);
            Move(Vector2.left);
            Assert.Equal(0.5f, slider.value, 4);
            // Up is off the slider's axis, so the value stays at 0.5.
            Move(Vector2.up);
            Assert.Equal(0.5f, slider.value, 4);

            // With the direction reversed, a move right lowers the value from 0.5 to 0.4.
            slider.direction = UnityEngine.UI.Slider.Direction.RightToLeft;
            Move(Vector2.right);
            Assert.Equal(0.4f, slider.value, 4);
        }
    }
}
