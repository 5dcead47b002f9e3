/*
 * Tracks one UI navigation session: the selected item, a stack of pushed navigables, the last
 * selection remembered per group, input actions bound to listeners, and temporary replacements of
 * the Input System UI module's actions. Messages go out through CallOnHead, which reaches one
 * item, or CallOnStack, which walks the context, the selection, the stack from newest to oldest
 * and the controller, and stops at the first one that gets used. Registered views also receive
 * every message sent through Execute with a message function. Each dispatch runs inside an
 * SEventContext scope that installs the event data and input action, clears the used flag, and
 * restores the earlier values on dispose, so nested dispatches do not leak state. Instances come
 * from StaticPooler through Get or the Pool overloads, and Dispose returns them there, with
 * ResetElement tearing down inputs and overrides.
 */
namespace Rentetor.Tools.Navigation
{
    using Rentetor.Attributes.Drawers;
    using Rentetor.Tools.Extensions;
    using Rentetor.Tools.GUI;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.InputSystem;
    using UnityEngine.InputSystem.UI;

    using ExecuteEvents = UnityEngine.EventSystems.ExecuteEvents;

    [Serializable]
    public partial class NavigationContext : IPoolable, INavigableResume, INavigableSuspend, INavigableUpdate, IRegistrer<(InputAction, INavigableInputListener)>
    {
        #region FIELDS
        private const int LoopNavigationCheck = 10;

        [SerializeField] private NavigationManager _manager;
        [SerializeField] private INavigationController _controller;
        #endregion

        #region CACHE
        /// <summary>
        /// Pushed navigables, oldest first. Push pops an entry and everything above it before
        /// adding it again, so each navigable appears at most once and is always on top after a
        /// push.
        /// </summary>
        private List<INavigable> _navigationStack;
        private List<INavigationView> _views;
        /// <summary>
        /// Item last chosen in each group, read by TryGetLastSelected. Pool copies only the pairs
        /// where neither key nor value is null by SafeIsNull.
        /// </summary>
        private Dictionary<INavigableGroup, INavigable> _lastSelectedItems;
        /// <summary>
        /// Every listener registered for an action, in registration order. The same listener may be
        /// added more than once, and each unregister removes only its latest entry.
        /// </summary>
        private Dictionary<InputAction, PoolableList<INavigableInputListener>> _inputListeners;
        /// <summary>
        /// The one listener per action that receives performed callbacks. IsSuspended and
        /// SetActiveInputListener keep each action's enabled state and callback hook in step with
        /// this map.
        /// </summary>
        private Dictionary<InputAction, INavigableInputListener> _inputActiveListeners;
        /// <summary>
        /// Fallback event data for when none is installed. It is created once with the manager's
        /// event system and reset on each later reuse.
        /// </summary>
        private BaseEventData _baseEventCache;
        private Action<InputAction> _onPerformInputCallback;
        /// <summary>
        /// Together with _submitting, this tracks the button press held under submit-on-release.
        /// OnUpdate sends hold events while the action is pressed and delivers the real submit once
        /// it is released.
        /// </summary>
        private InputAction _submittingAction;
        private GameObject _submitting;
        #endregion

        /// <summary>
        /// The collections are created on first use through these properties. Most read paths use
        /// the backing fields with null checks instead, so reading them does not allocate.
        /// </summary>
        private List<INavigable> NavigationStack => _navigationStack ?? (_navigationStack = new List<INavigable>(16));
        private List<INavigationView> Views => _views ?? (_views = new List<INavigationView>(16));

        private Dictionary<INavigableGroup, INavigable> LastSelectedItems => _lastSelectedItems ?? (_lastSelectedItems = new Dictionary<INavigableGroup, INavigable>(16));
        private Dictionary<InputAction, PoolableList<INavigableInputListener>> InputListeners => _inputListeners ?? (_inputListeners = new Dictionary<InputAction, PoolableList<INavigableInputListener>>(16));
        /// <summary>
        /// Input that need to be handled, but not cached when pooled.
        /// </summary>
        private Dictionary<InputAction, INavigableInputListener> InputActiveListeners => _inputActiveListeners ?? (_inputActiveListeners = new Dictionary<InputAction, INavigableInputListener>(16));

        /// <summary>
        /// Created once and reused for every registration and removal of the performed-input
        /// callback.
        /// </summary>
        private Action<InputAction> OnPerformInputCallback => _onPerformInputCallback ?? (_onPerformInputCallback = OnPerformInput);

        public INavigable Selected { get; private set; }
        public INavigable PreviousSelected { get; private set; }
        public BaseEventData EventData => _eventData;
        public ExtendedPointerEventData PointerEventData { get; internal set; }
        public AxisEventData AxisEventData { get; internal set; }
        public InputAction InputAction { get; internal set; }

        public NavigationManager Manager { get => _manager; private set => _manager = value.Safe(); }
        public INavigationController Controller { get => _controller; private set => _controller = value; }

        public bool IsUsed { get; private set; }
        private BaseEventData _eventData;

        public bool IsSuspended
        {
            get => _isSuspended;
            // Flipping this toggles every active input action. Suspending disables each action,
            // unhooks OnPerformInput and calls OnInputDisable; resuming does the reverse and calls
            // OnInputEnable. Each override stack then puts the UI module field back to its
            // original action on suspend, or back to its override on resume.
            private set
            {
                // An unchanged value returns early, so listeners never get a repeated enable or
                // disable call.
                if (_isSuspended == value) return;

                _isSuspended = value;
                var enable = !value;
                foreach (var pair in _inputActiveListeners.Safe())
                {
                    var input = pair.Key;
                    input.SafeSetEnable(enable);
                    input.SafeRegisterPerform(OnPerformInputCallback, enable);
                    if (enable) pair.Value.OnInputEnable(this, input);
                    else pair.Value.OnInputDisable(this, input);
                }
                foreach (var pair in _overrideStacks.Safe())
                {
                    pair.Value.SetSuspend(this, pair.Key, value);
                }
            }
        }
        private bool _isSuspended;

        /// <summary>
        /// The context is false while suspended or while it has no manager. PoolInactive relies on
        /// the null manager to make probe contexts inactive.
        /// </summary>
        public bool IsActive => IsSuspended ? false : Manager?.IsActive ?? false;

        private bool _forceExecute;

        /// <summary>
        /// Return true if the context detected a navigation using the given axis vector
        /// </summary>
        public bool TryGetAxis(Vector2 axis, out float value)
        {
            // With no axis event installed, the answer is false with a value of zero.
            if (AxisEventData == null)
            {
                value = 0;
                return false;
            }

            var vector = AxisEventData.moveVector;
            // For a unit axis, value squared exceeds half the squared length only when the move
            // lies within 45 degrees of the axis or of its opposite. Move (1,0) on axis (1,0): 1 >
            // 0.5, so true. Move (1,1): 1 > 1, so false, and an exact diagonal counts for neither
            // axis. Move (-1,0): value is -1 and the result is true, so the sign gives the
            // direction.
            value = Vector2.Dot(vector, axis);
            var sqrMagnitude = vector.sqrMagnitude;
            return value * value > sqrMagnitude / 2f;
        }

        #region POOLING
        /// <summary>
        /// Pooled list filled by TryFill from the given navigable alone; CallOnHead uses it. The
        /// caller must dispose the returned pool.
        /// </summary>
        public PoolableList<T> PoolHead<T>(out List<T> head, INavigable navigable)
        {
            var pool = PoolableList<T>.Pool(out head);
            TryFill(head, navigable);
            return pool;
        }
        /// <summary>
        /// The order is the context itself, then Selected, then the stack from the most recently
        /// pushed entry down to the oldest, then Controller. CallOnStack, both generic listener
        /// lookups and TryGetInputListener walk this order, so the most specific handler gets the
        /// first chance.
        /// </summary>
        public PoolableList<T> PoolStack<T>(out List<T> stacks)
        {
            var pool = PoolableList<T>.Pool(out stacks);
            TryFill(stacks, this);
            TryFill(stacks, Selected);
            if (!_navigationStack.IsNullOrEmpty())
            {
                for (int i = _navigationStack.Count - 1; i >= 0; i--)
                {
                    TryFill(stacks, _navigationStack[i]);
                }
            }
            TryFill(stacks, Controller);
            return pool;
        }
        /// <summary>
        /// Every registered view, followed by any views the item adds itself when it is an
        /// INavigationViewProvider.
        /// </summary>
        public PoolableList<TView> PoolViews<TItem, TView>(TItem item, out List<TView> views)
        {
            var pool = PoolableList<TView>.Pool(out views);

            foreach (var view in _views.Safe())
            {
                TryFill(views, view);
            }

            if (item is INavigationViewProvider provider) provider.Fill(this, views);
            return pool;
        }
        #endregion

        public bool MatchSelected<T>(T navigable) where T : INavigable => Selected.Match(navigable);
        public bool Select(INavigable navigable)
        {
            // Reselecting the current item sends no messages and returns false.
            if (navigable == Selected) return false;

            // This records whether PreviousSelected was tracking Selected. Only in that case is it
            // moved to the final selection at the end; otherwise it keeps its older value.
            bool match = PreviousSelected == Selected;

            var deselected = Selected;
            // Selected changes before any message goes out, so the deselect handler already sees
            // the new item. Any held submit is then released, sending its up event before the
            // deselect.
            Selected = navigable;
            ReleaseSubmit();
            using (SetEventData())
            {
                // The deselect goes explicitly to the old item, because Selected already points
                // elsewhere.
                CallOnHead(NavigationInterfaceMessage.NavigationDeselect, deselected, out INavigableDeselect deselect);
            }
            Manager?.Select(this, navigable);

            Log("Select", navigable?.gameObject);
            using (SetEventData()) //We have to do that because INavigableDeselect may have changed the selected
            {
                CallOnHead(NavigationInterfaceMessage.NavigationSelect, out INavigableSelect select);
            }

            // This uses Selected rather than navigable, so PreviousSelected follows any
            // reselection a handler made.
            if (match) PreviousSelected = Selected;
            return true;
        }
        private void ReleaseSubmit()
        {
            if (_submitting.IsNull()) return;

            // The fields are cleared before the up event is sent, so a nested ReleaseSubmit finds
            // nothing left to release. ForceExecute lets the up event through even when the
            // context is inactive or already used.
            var go = _submitting;
            _submitting = null;
            _submittingAction = null;
            ForceExecute(go, ExecuteSubmitEvents.SubmitUpHandler);
        }
        public void ClearSelect() => Select(null);

        public void Push(INavigable navigable)
        {
            // If navigable is already stacked, it and everything above it are popped first. It
            // then ends up once, on top, and its cancel handler is hooked to the UI cancel action.
            Pop(navigable);
            NavigationStack.Add(navigable);
            RegisterInputHandlerListener(navigable, true);
            using (SetEventData()) CallOnHead(NavigationInterfaceMessage.NavigationPush, navigable, out INavigableGroupPush push);
        }
        /// <summary>
        /// Pops entries until one pop message gets used or the stack runs out. It returns true
        /// whenever anything was popped, with pop set to the last popped entry. Example: for stack
        /// [A, B, C] where no handler uses the message, it pops C, then B, then A, then gets null,
        /// so pop is A, the result is true and the stack is empty.
        /// </summary>
        public bool PopUntilUsed(out INavigable pop)
        {
            pop = null;
            if (Pop(out pop)) return true;

            INavigable p;
            while (!Pop(out p) && p != null)
            {
                pop = p;
            }
            if (p != null) pop = p;
            return pop != null;
        }
        public bool Pop(out INavigable pop)
        {
            pop = _navigationStack.RemoveAndGetLast();
            // The popped item's cancel handler is unhooked before the item is told about the pop.
            // The result reports whether that message was used.
            RegisterInputHandlerListener(pop, false);
            using (SetEventData()) return CallOnHead(NavigationInterfaceMessage.NavigationPop, pop, out INavigableGroupPop down);
        }
        /// <summary>
        /// Pops repeatedly while navigable is still in the stack. It returns the last popped item,
        /// which is navigable when it was present, and null otherwise.
        /// </summary>
        public INavigable Pop(INavigable navigable)
        {
            INavigable pop = null;
            while (StackContains(navigable))
            {
                Pop(out pop);
            }

            return pop;
        }
        public void OnSuspend(NavigationContext ctx)
        {
            if (IsSuspended) return;

            // Use runs while the context is still active, so the current action's control is
            // consumed. Suspending then disables the active inputs. The suspend message is forced,
            // because once suspended IsActive is false and Use would refuse.
            Use();
            IsSuspended = true;
            using (SetEventData(true)) CallOnStack(NavigationInterfaceMessage.NavigationSuspend, out INavigableSuspend suspend);
            RegisterStackInputHandlerListener(false);
        }
        public void OnResume(NavigationContext ctx)
        {
            if (!IsSuspended) return;

            // Unsuspending comes first so that IsActive can become true. If Use then fails,
            // because the context is already used or the manager is inactive, the cancel handlers
            // stay unhooked and no resume message is sent. Resume walks the stack in reverse:
            // Controller first, the context last.
            IsSuspended = false;
            if (!Use()) return;
            RegisterStackInputHandlerListener(true);
            using (SetEventData()) CallOnStack(NavigationInterfaceMessage.NavigationResume, out INavigableResume resume, true);
        }
        public void OnUpdate(NavigationContext a)
        {
            // Runs only while a submit-on-release press is pending. While the action stays
            // pressed, a hold event goes out on each update. Once it is released, Execute with
            // submitHandler sends the up event, finds the target equal to the held one, and falls
            // through to deliver the real submit.
            if (!IsActive || _submitting.IsNull()) return;
            if (_submittingAction.IsPressed()) Execute(_submitting, ExecuteSubmitEvents.SubmitHoldHandler);
            else Execute(_submitting, ExecuteEvents.submitHandler);
        }

        /// <summary>
        /// Returns true only on the first call since the last reset, yet IsUsed becomes true even
        /// when it returns false. A forced call succeeds once without further checks. Otherwise
        /// success needs an active context and calls SafeConsumeActiveControl on the current
        /// action.
        /// </summary>
        public bool Use()
        {
            if (IsUsed) return false;

            _eventData?.Use();
            IsUsed = true;

            if (_forceExecute)
            {
                _forceExecute = false;
                return true;
            }

            if (IsActive) //prevent interaction if the context is not active anymore.
            {
                InputAction.SafeConsumeActiveControl();
                return true;
            }
            return false;
        }
        public void ResetUse()
        {
            // This also clears the force flag, which is why SetEventData(bool) sets force only
            // after calling it.
            _forceExecute = false;
            IsUsed = false;
            _eventData?.Reset();
        }
        public bool Contains(INavigable navigable) => StackContains(navigable) || this.MatchSelected(navigable);
        public bool StackContains(INavigable navigable) => StackContains(navigable, out var _);
        /// <summary>
        /// item is the entry pushed directly above navigable, or Selected when navigable is on top.
        /// Example: with stack [A, B], A gives B and B gives Selected.
        /// </summary>
        public bool StackContains(INavigable navigable, out INavigable item)
        {
            if (navigable == null || _navigationStack.IsNullOrEmpty())
            {
                item = null;
                return false;
            }

            var index = _navigationStack.IndexOf(navigable);
            
            if (index < 0)
            {
                item = null;
                return false;
            }

            item = _navigationStack.SafeGetWithDefault(index + 1, Selected);

            return true;
        }

        #region RICH_LOGGING
        public void Log(string message, UnityEngine.Object target = null,
            LogType type = LogType.Log, LogOption option = LogOption.None)
        {
            // Target falls back to Selected when it is a Unity object, then to Manager. Without a
            // manager nothing is logged.
            target = target ?? (Selected as UnityEngine.Object) ?? Manager;

            // The line reads as controller name, "=>", stack names joined by "/", then the
            // selected name in brackets before the message, e.g. "Ctrl=>Menu/Options:[Play]
            // message".
            var group = _navigationStack?.ConvertAll(LogName).Join("/");
            var ctrl = _controller.GetName();
            Manager?.LogContext(this, ctrl + "=>" + group + ":[" + LogName(Selected) + "] " + message + " ",
                target, type, option);
        }
        private string LogName(INavigable navigable) => navigable.SafeGO().GetName();
        #endregion
        #region SAFE_GET
        public bool TryGetNavigable<T>(GameObject gameObject, out T navigable) where T : INavigable
        {
            navigable = default;
            return gameObject.TryGetComponentInChildren(false, out INavigable nav) &&
                nav.TryGetNavigable(out navigable);
        }
        /// <summary>
        /// Starts from the item recorded for the group. If it found a recorded item or the
        /// provider's pick succeeded, it returns true; otherwise false.
        /// </summary>
        public bool TryGetLastSelected(INavigableGroup group, out INavigable navigable)
        {
            navigable = default;
            if (!_lastSelectedItems.IsNullOrEmpty() && _lastSelectedItems.TryGetValue(group, out navigable))
            {
                navigable.TryGetNavigable(out navigable);
            }
            INavigable picked = navigable;
            // A selection provider, taken from the group itself or from its GameObject, receives
            // the recorded item by ref and may replace it. Its pick wins only when it resolves to
            // a navigable and the group contains it.
            if ((group is INavigableGroupSelected provider || group.gameObject.TryGetComponent(out provider)) &&
                provider.TryGetSelected(this, ref picked) &&
                picked.TryGetNavigable(out picked) && group.Contains(picked))
            {
                navigable = picked;
                return true;
            }
            return navigable.SafeIsNotNull();
        }

        public void RegisterLastSelected(INavigableGroup group, INavigable navigable)
        {
            // A null navigable forgets the group's entry instead of storing null.
            if (navigable == null) _lastSelectedItems?.Remove(group);
            else LastSelectedItems[group] = navigable;
        }
        #endregion
        #region FUNCTOR
        public bool Execute<T>(INavigable navigable, NavigationInterfaceMessage.MessageFunction<T> functor)
        {
            // Only navigables that implement T receive the message.
            if (navigable is T target) return Execute(functor, target);
            return false;
        }
        public bool Execute<T>(NavigationInterfaceMessage.MessageFunction<T> functor, T target)
        {
            // Views are notified even for a null target, but a null target always returns false.
            if (target == null)
            {
                CallOnViews(target, functor);
                return false;
            }

            // The target runs before the views. The result is IsUsed, so a view that calls Use
            // also counts as handling the message.
            functor(target, this);
            CallOnViews(target, functor);

            return IsUsed;
        }
        public bool ForceExecute<T>(GameObject target, ExecuteEvents.EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            // This marks the caller's scope as used. The forced inner scope then resets IsUsed and
            // lets the inner Use succeed even when the context is inactive. When that scope is
            // disposed, the outer used state returns.
            Use();
            return ForceExecuteWithoutUse(target, functor);
        }
        public bool ForceExecuteWithoutUse<T>(GameObject target, ExecuteEvents.EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            using (SetEventData(true))
                return Execute(target, functor);
        }
        /// <summary>
        /// Fails on a null or inactive target, on a target with no T handler, or when Use refuses.
        /// Otherwise every T handler on the target gets the call.
        /// </summary>
        public bool Execute<T>(GameObject target, ExecuteEvents.EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            if (target.IsNull()) return false;
            if (!target.IsActiveAndEnabled()) return false;

            using (target.PoolComponents(false, out List<T> list))
            {
                if (list.IsNullOrEmpty()) return false;
                if (!Use()) return false;

                // Under submit-on-release, a submit first releases any held press.
                if (Manager.SubmitOnRelease && ExecuteEvents.submitHandler.Equals(functor))
                {
                    var submitting = _submitting;
                    ReleaseSubmit();

                    // For a new target pressed through a button action, only a submit-down is sent
                    // now and the target is recorded as held. The real submit arrives later from
                    // OnUpdate. Releasing the same target, or any non-button input, falls through
                    // to an immediate submit.
                    if (submitting != target 
                        && InputAction != null && InputAction.type == InputActionType.Button 
                        && InputAction.IsPressed() && ForceExecute(target, ExecuteSubmitEvents.SubmitDownHandler))
                    {
                        _submitting = target;
                        _submittingAction = InputAction;
                        return true;
                    }
                }

                using (SetEventData())
                {
                    // Uses the installed event data, or the reused fallback when none is
                    // installed.
                    var eventData = GetEventDataForExecuteEvent();
                    foreach (var handler in list)
                        functor(handler, eventData);
                    return true;
                }
            }
        }
        #endregion

        #region IREGISTRER
        public void Register((InputAction, INavigableInputListener) tuple, bool toggle)
        {
            var (inputAction, listener) = tuple;
            // A null action is ignored in both directions.
            if (inputAction == null) return;

            if (!toggle)
            {
                if (_inputListeners == null || !_inputListeners.TryGetValue(inputAction, out var pool)) return;

                var list = pool.List;
                // The last matching entry is removed. If that empties the list, the pooled list is
                // freed, the performed callback is unhooked, and the action stays enabled only if
                // other perform listeners remain.
                if (list.RemoveLast(listener) && list.IsNullOrEmpty())
                {
                    _inputListeners.Remove(inputAction);
                    pool.Free();
                    inputAction.SafeRegisterPerform(OnPerformInputCallback, false);
                    inputAction.SafeSetEnable(inputAction.SafeHasAnyPerformListeners());
                    list = null;
                }
                // A null list yields no listener, so SetActiveInputListener drops the action's
                // active entry.
                TryGetInputListener(list, out listener);
                SetActiveInputListener(inputAction, listener);
            }
            else
            {
                var input = InputListeners;

                // The first registration for an action creates its pooled list. Each later one
                // appends, and the priority pick runs again.
                if (!input.TryGetValue(inputAction, out var pool)) input[inputAction] = pool = PoolableList<INavigableInputListener>.Pool();
                var list = pool.List;
                list.Add(listener);
                TryGetInputListener(list, out listener);
                SetActiveInputListener(inputAction, listener);
            }
        }
        public void Register<THandler>(NavigationInterfaceMessage.MessageFunction<THandler> functor, THandler handler, InputAction input, bool toggle)
        {
            // The wrapper compares equal to any other wrapper built from the same handler and
            // functor.
            var wrapper = new SInputListenerWrapper<THandler>(handler, functor);
            Register((input, wrapper), toggle);
        }       
        #endregion

        public void RegisterView(INavigationView view) => Views.Add(view);
        public void UnRegisterView(INavigationView view) => _views?.Remove(view);

        #region LISTEN
        public bool TryListen<T>(NavigationInterfaceMessage.MessageFunction<T> functor, InputAction inputAction, T handler)
        {
            // Probes a handler on a pooled copy that has no manager. Its Use still sets IsUsed but
            // consumes no input control, and this context's event data is left untouched. The copy
            // and its scope are released on return.
            using (PoolInactive(out var context))
            using (context.SetEventData(context.GetEventDataForExecuteEvent(), inputAction))
            {
                functor(handler, context);
                return context.IsUsed;
            }
        }
        /// <summary>
        /// Try to find an input handler
        /// </summary>
        public bool TryGetListener<T>(NavigationInterfaceMessage.MessageFunction<T> functor, InputAction inputAction, out T listener)
        {
            if (!IsActive)
            {
                listener = default;
                return false;
            }
            // When the manager demands it, an action without a valid control finds no listener.
            if (Manager.CheckValidInputControl && !inputAction.SafeHasAnyValidControl())
            {
                listener = default;
                return false;
            }

            using (PoolInactive(out var context))
            using (context.SetEventData(context.GetEventDataForExecuteEvent(), inputAction))
            using (context.PoolStack(out List<T> group))
            {
                // The first item in PoolStack order that uses the probe message is returned; later
                // items are never called.
                foreach (var item in group)
                {
                    functor(item, context);
                    if (context.IsUsed)
                    {
                        listener = item;
                        return true;
                    }
                }
            }
            listener = default;
            return false;
        }

        public bool TryGetListener(InputAction inputAction, out INavigableInputListener listener)
        {
            // Returns the action's active listener only while the context is active.
            if (!IsActive || inputAction == null || _inputActiveListeners == null)
            {
                listener = null;
                return false;
            }

            return _inputActiveListeners.TryGetValue(inputAction, out listener);
        }


        #region INPUT_OVERRIDE
        private Dictionary<InputSystemUIFields.Field, InputOverrideStack> OverrideStacks => _overrideStacks ?? (_overrideStacks = new Dictionary<InputSystemUIFields.Field, InputOverrideStack>());
        private Dictionary<InputSystemUIFields.Field, InputOverrideStack> _overrideStacks;

        public InputActionReference InputOverridePush(InputSystemUIFields.Field field, InputActionReference overrideInput)
        {
            // Push returns the action the override displaces: the previous override, or the
            // module's current one.
            OverrideStacks.TryGetOrCreateValue(field, out var stack);
            var input = stack.Push(this, field, overrideInput);

            // If a listener was active on the displaced action, it moves to the override action,
            // so it keeps receiving input.
            if (input != null && _inputActiveListeners != null && input != overrideInput && _inputActiveListeners.TryGetValue(input, out var listener))
            {
                Register((input, listener), false);
                Register((overrideInput, listener), true);
            }
            // Views of the selected item hear that an input field changed.
            CallOnViews(Selected, NavigationInterfaceMessage.NavigationInputFieldChange);
            return input;
        }
        public InputActionReference InputOverridePop(InputSystemUIFields.Field field, InputActionReference overrideInput)
        {
            // A field with no stack was never overridden, so null is returned.
            if (_overrideStacks.IsNullOrEmpty() || !_overrideStacks.TryGetValue(field, out var stack)) return null;



            var input = stack.Pop(this, field, overrideInput);

            // The reverse move: a listener on the popped override returns to the restored action.
            if (overrideInput != null && _inputActiveListeners != null && input != overrideInput && _inputActiveListeners.TryGetValue(overrideInput, out var listener))
            {
                Register((overrideInput, listener), false);
                Register((input, listener), true);
            }

            CallOnViews(Selected, NavigationInterfaceMessage.NavigationInputFieldChange);

            return input;
        }
        #endregion
        #endregion

        #region HELPERS_CALL
        internal SEventContext SetEventData() => SetEventData(_forceExecute);
        private SEventContext SetEventData(bool force)
        {
            var ctx = SetEventData(EventData, InputAction);
            // Force is set after ResetUse, which clears it.
            _forceExecute = force;
            return ctx;
        }
        internal SEventContext SetEventData(BaseEventData eventData, InputAction input)
        {
            // The context snapshot is taken before anything changes, so disposing the returned
            // scope undoes this call.
            var ctx = new SEventContext(this);
            InputAction = input;
            _eventData = eventData;
            PointerEventData = eventData as ExtendedPointerEventData;
            AxisEventData = eventData as AxisEventData;

            ResetUse();
            return ctx;
        }

        internal void CallOnViews<TItem, TView>(TItem item, NavigationInterfaceMessage.MessageFunction<TView> functor)
        {
            using (PoolViews(item, out List<TView> views))
            {
                foreach (var view in views)
                {
                    functor(view, this);
                }
            }
        }
        internal bool CallOnStack<T>(NavigationInterfaceMessage.MessageFunction<T> functor, out T listener, bool reverse = false)
        {
            // The pooler protection on this context stays held while the handlers run.
            using (StaticPooler.Protect(this))
            using (PoolStack(out List<T> navigables))
            {
                // Reversed, the order runs from Controller to the context itself.
                if (reverse) navigables.Reverse();
                foreach (var item in navigables)
                {
                    // Stops at the first item whose message gets used, and returns it as listener.
                    if (Execute(functor, item))
                    {
                        listener = item;
                        return true;
                    }
                }
            }

            listener = default;
            return false;
        }
        //CallOnHead exist because we can't be sure that we don't get Suspend and Resume.
        internal bool CallOnHead<T>(NavigationInterfaceMessage.MessageFunction<T> functor, out T listener)
            => CallOnHead(functor, Selected, out listener);
        internal bool CallOnHead<T>(NavigationInterfaceMessage.MessageFunction<T> functor, INavigable navigable, out T listener)
        {
            using (StaticPooler.Protect(this))
            using (PoolHead(out List<T> head, navigable))
            {
                // Only the head item gets the message, along with the views.
                listener = head.First();
                return Execute(functor, listener);
            }
        }
        private void SetActiveInputListener(InputAction inputAction, INavigableInputListener listener)
        {
            // Same listener: nothing happens. A different one: the current listener is disabled
            // while not suspended. No listener left: the entry is removed, the callback unhooked,
            // and the action stays enabled only if other perform listeners remain.
            if (_inputActiveListeners != null && _inputActiveListeners.TryGetValue(inputAction, out var current))
            {
                if (listener.SafeEquals(current)) return;

                if (!IsSuspended) current.OnInputDisable(this, inputAction);
                if (listener == null)
                {
                    _inputActiveListeners.Remove(inputAction);
                    inputAction.SafeRegisterPerform(OnPerformInputCallback, false);
                    inputAction.SafeSetEnable(inputAction.SafeHasAnyPerformListeners());
                    return;
                }
            }
            else if (listener == null) return;
            else if (!IsSuspended)
            {
                // A newly tracked action is enabled and hooked only while not suspended. When
                // suspended, the IsSuspended setter does it on resume, since the map then holds
                // the entry.
                inputAction.SafeSetEnable(true);
                inputAction.SafeRegisterPerform(OnPerformInputCallback, true);
            }

            InputActiveListeners[inputAction] = current = listener;

            if (!IsSuspended) current.OnInputEnable(this, inputAction);
        }
        private UnityEngine.EventSystems.BaseEventData GetEventDataForExecuteEvent()
        {
            // The installed event data is preferred; otherwise the single cached BaseEventData is
            // created or reset.
            BaseEventData data = _eventData;
            if (data == null)
            {
                if (_baseEventCache == null) data = _baseEventCache = new BaseEventData(Manager?.EventSystem);
                else
                {
                    data = _baseEventCache;
                    data.Reset();
                }
            }

            return data;
        }
        private void OnPerformInput(InputAction inputAction)
        {
            // Ignored while inactive or for actions without an active listener.
            if (!IsActive) return;
            else if (_inputActiveListeners == null) return;
            if (!_inputActiveListeners.TryGetValue(inputAction, out var listener)) return;
            using (SetEventData(_eventData, inputAction))
            {
                // The active listener gets the input first. If it leaves it unused, the stack is
                // offered it in PoolStack order.
                if (Execute(NavigationInterfaceMessage.NavigationInput, listener)) return;
                else CallOnStack(NavigationInterfaceMessage.NavigationInput, out listener);
            }
        }
        private void RegisterStackInputHandlerListener(bool toggle)
        {
            using (PoolStack(out List<INavigable> stack))
            {
                // The entry for Selected is removed, so only the other PoolStack entries get their
                // cancel handlers toggled.
                stack.Remove(Selected);
                // On resume, registration runs from oldest to newest. The most recently pushed
                // item is then appended last, as Push would have done.
                if (toggle) stack.Reverse();
                foreach (var navigable in stack)
                {
                    RegisterInputHandlerListener(navigable, toggle);
                }
            }
        }
        /// <summary>
        /// Register the new navigable that will be handled dor cancel input
        /// </summary>
        private void RegisterInputHandlerListener<T>(T navigable, bool toggle) where T : INavigable
        {
            if (navigable == null) return;

            // Nothing is hooked without a manager exposing a UI input module.
            var module = Manager?.InputSystemUI.Safe();
            if (module == null) return;

            // Binds the navigable's NavigationCancel handler to the module's cancel action.
            RegisterInputHandlerListener<T, INavigableCancel>(navigable, NavigationInterfaceMessage.NavigationCancel, module.cancel, toggle);
        }

        private bool TryGetInputListener(List<INavigableInputListener> listeners, out INavigableInputListener listener)
        {
            int count = listeners.SafeCount();
            // An empty or null list gives no listener.
            if (count <= 0)
            {
                listener = null;
                return false;
            }
            // The newest registration is the default pick. With a single listener it is the only
            // candidate.
            listener = listeners.Last();
            if (count == 1) return listener != null;

            // Only listeners that implement INavigableListener can state which navigable they
            // serve.
            using (listeners.PoolCast<INavigableInputListener, INavigableListener>(out var navigableListeners))
            {
                if (navigableListeners.IsNullOrEmpty())
                {
                    Log("There is multiple INavigableInputListener but they don't implement INavigableListener so we can't know witch one is priori than another.\n" + 
                        listeners.Join(";") + "\nWe will use the last by default\n" + listener,
                        type: LogType.Warning);
                    return listener != null;
                }

                // Walks PoolStack order, checking listeners newest first within each navigable.
                // The first listener tied to the most specific navigable wins; if none matches,
                // the newest registration is used.
                using (PoolStack(out List<INavigable> navigables))
                {
                    foreach (var navigable in navigables)
                    {
                        for (int i = navigableListeners.Count - 1; i >= 0; i--)
                        {
                            var input = navigableListeners[i];
                            if (input.IsListening(navigable) && input is INavigableInputListener inputListener)
                            {
                                listener = inputListener;
                                return true;
                            }
                        }
                    }
                }
            }
            return listener != null;
        }
        #endregion

        #region PROCESSOR
        public static NavigationContext Get(NavigationManager manager, INavigationController controller, out NavigationContext context)
        {
            // The instance comes from StaticPooler, then gets manager and controller.
            context = StaticPooler<NavigationContext>.Get();
            context.Manager = manager;
            context.Controller = controller;
            return context;
        }
        public static NavigationContext Get(NavigationManager manager, INavigationController controller)
            => Get(manager, controller, out var _);

        public static NavigationContext Pool(NavigationContext source, out NavigationContext context)
            => Pool(source, source.Controller, out context);

        public static NavigationContext Pool(NavigationContext source, INavigationController controller, out NavigationContext context)
            => Pool(source.Manager, source, controller, out context);

        public static NavigationContext Pool(NavigationManager manager, 
            NavigationContext source, INavigationController controller, out NavigationContext context)
        {
            Get(manager, controller, out context);
            // Copies the suspension state, both selections, the non-null stack entries, and the
            // last-selected pairs. Views, input listeners, override stacks and event data are not
            // copied.
            context.IsSuspended = source.IsSuspended;
            context.PreviousSelected = source.PreviousSelected.Safe();
            context.Selected = source.Selected.Safe();

            var stack = context.NavigationStack;
            stack.Clear();
            foreach (var nav in source.NavigationStack)
            {
                if (nav.SafeIsNull()) continue;
                stack.Add(nav);
            }
            var dic = context.LastSelectedItems;
            dic.Clear();
            foreach (var item in source.LastSelectedItems)
            {
                if (item.Key.SafeIsNull() || item.Value.SafeIsNull()) continue;
                dic[item.Key] = item.Value;
            }

            return context;
        }

        public NavigationContext Pool(NavigationManager manager, INavigationController controller, out NavigationContext context)
            => Pool(manager, this, controller, out context);
        public NavigationContext Pool(INavigationController controller, out NavigationContext context)
            => Pool(this, controller, out context);
        public NavigationContext Pool(out NavigationContext context)
            => Pool(this, Controller, out context);

        public NavigationContext PoolInactive(out NavigationContext context)
        {
            // The copy has no manager, so IsActive is false. Use can then mark it used without
            // consuming input, and disposing it calls no ReleaseContext.
            Pool(this, Controller, out context);
            context.Manager = null;
            return context;
        }
        #endregion

        #region POOLABLE
        /// <summary>
        /// Returns the instance to StaticPooler.
        /// </summary>
        public void Dispose() => StaticPooler.Free(this);
        public void ResetElement()
        {
            // Override stacks first restore the original UI module actions, then forget their
            // state.
            foreach (var field in _overrideStacks.Safe())
            {
                field.Value.Clear(this, field.Key);
            }

            // Any held submit gets its up event while the manager is still attached.
            ReleaseSubmit();
            Manager?.ReleaseContext(this);
            Manager = null;

            // Suspending disables and unhooks every active action and tells its listener
            // OnInputDisable, before the maps are cleared.
            IsSuspended = true;

            PreviousSelected = Selected = null;
            InputAction = null;
            _eventData = null;
            PointerEventData = null;
            AxisEventData = null;
            IsUsed = false;

            _navigationStack?.Clear();
            _views?.Clear();
            _lastSelectedItems?.Clear();
            _inputActiveListeners?.Clear();
            _inputListeners?.FreeValuesAndClear();
        }

        /// <summary>
        /// ResetElement left IsSuspended true with empty maps, so flipping it here notifies nobody.
        /// </summary>
        public void Prepare()
        {
            IsSuspended = false; //little trick to avoid call on pooling process
        }
        #endregion

        /// <summary>
        /// Snapshot of event data, input action, used flag and force flag, taken when a dispatch
        /// scope opens. Dispose writes them back, recomputes the pointer and axis views, and sets
        /// the event data's used state to match the snapshot. It also holds pooler protection on
        /// the context until disposed.
        /// </summary>
        internal struct SEventContext : IDisposable
        {
            private Pooler<NavigationContext>.SProtect _context;
            private BaseEventData _eventData;
            private InputAction _input;
            private bool _used;
            private bool _forceExecute;

            public SEventContext(NavigationContext context)
            {
                _context = StaticPooler.Protect(context);
                _eventData = context?.EventData;
                _input = context?.InputAction;
                _used = context?.IsUsed ?? false;
                _forceExecute = context?._forceExecute ?? false;
            }
            public void Dispose()
            {
                using (_context)
                {
                    var context = _context.Value;
                    if (context == null) return;
                    context._eventData = _eventData;
                    context._forceExecute = _forceExecute;
                    context.InputAction = _input;
                    context.IsUsed = _used;
                    context.PointerEventData = _eventData as ExtendedPointerEventData;
                    context.AxisEventData = _eventData as AxisEventData;

                    if (_used) _eventData?.Use();
                    else _eventData?.Reset();
                }
            }
        }
        /// <summary>
        /// Adapts any handler and message function into an input listener. Enable and disable calls
        /// are ignored.
        /// </summary>
        [Serializable]
        internal readonly struct SInputListenerWrapper<T> : INavigableInputListener, INavigableListener, IEquatable<SInputListenerWrapper<T>>
        {
            private readonly T _handler;
            private readonly NavigationInterfaceMessage.MessageFunction<T> _functor;

            public SInputListenerWrapper(T handler, NavigationInterfaceMessage.MessageFunction<T> functor)
            {
                _handler = handler;
                _functor = functor;
            }
            public void OnInput(NavigationContext context) => _functor(_handler, context);
            public void OnInputEnable(NavigationContext context, InputAction input) { }
            public void OnInputDisable(NavigationContext context, InputAction input) { }

            public override bool Equals(object obj)
            {
                if (obj is SInputListenerWrapper<T> wrapper)
                    return Equals(wrapper);
                return false;
            }

            public bool Equals(SInputListenerWrapper<T> other) => EqualityComparer<T>.Default.Equals(_handler, other._handler) &&
                    EqualityComparer<NavigationInterfaceMessage.MessageFunction<T>>.Default.Equals(_functor, other._functor);

            public override int GetHashCode() => HashCode.Combine(_handler, _functor);

            /// <summary>
            /// A handler serves a navigable when it says so as an INavigableListener, or when it is
            /// that navigable.
            /// </summary>
            public bool IsListening(INavigable navigable)
            {
                if (_handler is INavigableListener listener && listener.IsListening(navigable)) return true;
                return navigable.Match(_handler as INavigable);
            }

            public static bool operator ==(SInputListenerWrapper<T> left, SInputListenerWrapper<T> right) => left.Equals(right);
            public static bool operator !=(SInputListenerWrapper<T> left, SInputListenerWrapper<T> right) => !(left == right);
        }

        /// <summary>
        /// Override history for one UI module field. _override is the current override. _stack
        /// holds the displaced actions, oldest first, each with the enabled state it had when
        /// displaced.
        /// </summary>
        private class InputOverrideStack
        {
            private List<SInputState> _stack;
            private List<SInputState> Stack => _stack ?? (_stack = new List<SInputState>());

            [DrawChildProperty("action")]

            private SInputState _override;
            internal bool IsEmpty => _override.IsEmpty;
            internal InputActionReference Push(NavigationContext context, 
                InputSystemUIFields.Field field, InputActionReference overrideInput)
            {
                var systemUI = context?._manager?.InputSystemUI;
                // The action being displaced is the current override, or the module's field when
                // there is none.
                var input = _override.action?? field.Get(systemUI);
                Stack.Add(new SInputState(input));
                
                // Swaps the module field to the override, keeping the displaced action's enabled
                // state.
                SetInput(systemUI, field, overrideInput, input);

                _override = new SInputState(overrideInput);
                return input;
            }
            /// <summary>
            /// Popping the current override restores the previous action. Popping one buried in the
            /// stack just removes it. Example: original O, push A, push B gives stack [O, A] with
            /// override B. Popping A removes it, leaving [O]. Popping B then restores O, clears the
            /// override and enables O.
            /// </summary>
            internal InputActionReference Pop(NavigationContext context,
                InputSystemUIFields.Field field, InputActionReference overrideInput)
            {
                var systemUI = context?._manager?.InputSystemUI;
                var input = field.Get(systemUI);
                // With nothing recorded, the module's current action is returned unchanged.
                if (_stack.IsNullOrEmpty()) return input;
                if (_override.action == overrideInput)
                {
                    var last = _stack.RemoveAndGetLast();
                    SetInput(systemUI, field, last.action);
                    last.Restore();

                    // Back at the original, the override is cleared and the original action is
                    // enabled.
                    if(_stack.IsNullOrEmpty())
                    {
                        _override = default;
                        last.action.SafeSetEnable(true);
                    }
                    else
                    {
                        // The restored action becomes the current override again.
                        _override = last;
                    }
                    return last.action;
                }
                else for (int i = _stack.Count-1; i >=0; i--)
                    {
                        if (_stack[i].action == overrideInput)
                        {
                            _stack.RemoveAt(i);
                            return input;
                        }
                    }
                return input;
            }
            internal void SetSuspend(NavigationContext context, InputSystemUIFields.Field field, 
                bool suspended)
            {
                // Does nothing unless an override is active.
                if (_override.IsEmpty || _stack.IsNullOrEmpty()) return;
                var systemUI = context?._manager?.InputSystemUI;

                // Suspending reinstates the oldest entry, which is the original action. Resuming
                // reinstates the current override. Each time the reinstated action gets back its
                // recorded enabled state.
                if (suspended)
                {
                    var last = _stack.First();
                    SetInput(systemUI, field, last.action);
                    last.Restore();
                }
                else
                {
                    SetInput(systemUI, field, _override.action);
                    _override.Restore();
                }
            }
            internal void Clear(NavigationContext context, InputSystemUIFields.Field field)
            {
                // Puts the original action back before forgetting the history.
                SetSuspend(context, field, true);
                _override = default;
                _stack?.Clear();
            }

            private void SetInput(InputSystemUIInputModule systemUI, InputSystemUIFields.Field field, InputActionReference overrideInput)
                => SetInput(systemUI, field, overrideInput, _override.action ?? field.Get(systemUI));
            /// <summary>
            /// Matching underlying actions only set the field. Otherwise the displaced action's
            /// enabled state is recorded, the action is disabled during the swap, and the recorded
            /// state is applied again.
            /// </summary>
            private void SetInput(InputSystemUIInputModule systemUI, InputSystemUIFields.Field field, InputActionReference overrideInput, InputActionReference input)
            {
                if (input?.action == overrideInput?.action)
                {
                    field.Set(systemUI, overrideInput);
                    return;
                }
                var save = new SInputState(input);
                input.SafeSetEnable(false);
                field.Set(systemUI, overrideInput);
                save.Restore();
            }
            /// <summary>
            /// Action plus its enabled state at capture. The default value has valid false, which
            /// IsEmpty treats as no state.
            /// </summary>
            private readonly struct SInputState
            {
                public readonly bool valid;
                public readonly bool enabled;
                public readonly InputActionReference action;
                public SInputState(InputActionReference action)
                {
                    valid = true;
                    enabled = action.SafeIsEnabled();
                    this.action = action;
                }
                public void Restore() => action.SafeSetEnable(enabled);
                public bool IsEmpty => !valid;

            }
        }
    }
}
