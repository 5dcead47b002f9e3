/*
 * Keeps navigation state in a ScriptableObject asset that a NavigationManagerProxy component
 * feeds: the proxy registers itself and a PlayerInput through RegisterProxy, which picks the
 * EventSystem and runs Init for the first player. Controllers get one NavigationContext each
 * through RequestContext or RestoreContext, and each registered context view is told about every
 * context added or removed. While navigation is started and at least one context exists,
 * RegisterEventSystem selects the proxy's GameObject, so the EventSystem's select, move, submit,
 * cancel and update events reach this asset through the proxy. Those events are sent as messages
 * onto the contexts' stacks, and the start and stop input actions flip IsStarted, which the block
 * and force flags gate.
 */
using Rentetor.Attributes.Drawers;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.References;
using Rentetor.Tools.Extensions;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using System;
using Values;
using UnityEngine.InputSystem.UI;
using Object = UnityEngine.Object;

namespace Rentetor.Tools.Navigation
{
    [CreateAssetMenu(fileName = "NavigationManager.asset", menuName = MenuItem + nameof(NavigationManager))]
    public class NavigationManager : RentetorScriptableObject, INavigationContextView, ISelectHandler, IDeselectHandler, IUpdateSelectedHandler, ISubmitHandler, ICancelHandler, IMoveHandler, IRegistrer<INavigationContextView>
    {
        public const string MenuItem = "Rentetor/Navigation/";

        /// <summary>
        /// Holds the GameObject of the navigable last passed to Select, or null.
        /// </summary>
        [SerializeField, SubassetDrawer(AssetName = ".selected")] private GameObjectReference _selectedReference;

        [SerializeField] private BoolValueRef _submitOnRelease = new BoolValueRef(false);
        [SerializeField] private BoolValueRef _blockNavigation = new BoolValueRef(false);
        [SerializeField] private BoolValueRef _forceNavigation = new BoolValueRef(false);
        /// <summary>
        /// When true, CallOnStack drops input whose action has an active control that fails
        /// SafeIsActiveControlValid.
        /// </summary>
        [SerializeField] private BoolValueRef _checkValidInputControl = new BoolValueRef(true); 
        
        [SerializeField] private InputActionValueRef _startNavigation;
        [SerializeField] private InputActionValueRef _stopNavigation;
        [SerializeField] private InputActionValueRef _tabNavigation;

        /// <summary>
        /// _resetIMOAtInit and _resetIMOAtStart set the IME composition mode to Auto in Init and
        /// OnStart, and _skipIMOOn makes activation give up while IME composition is On.
        /// </summary>
        [SerializeField] private BoolValueRef _resetIMOAtInit = new BoolValueRef(true);
        [SerializeField] private BoolValueRef _resetIMOAtStart = new BoolValueRef(false);
        [SerializeField] private BoolValueRef _skipIMOOn = new BoolValueRef(false);

        [SerializeField] private bool _log = true;
        /// <summary>
        /// Number of frames after the proxy is selected during which submit, cancel and move are
        /// ignored; see IgnoreEvent.
        /// </summary>
        [SerializeField] private IntValueRef _startCooldown = new IntValueRef(2);
        
        /// <summary>
        /// One context per controller. Contexts creates the dictionary lazily, while several
        /// methods read _contexts directly and handle it being null.
        /// </summary>
        [NonSerialized] private Dictionary<INavigationController, NavigationContext> _contexts;
        [NonSerialized] private List<INavigationContextView> _views;
        private AxisEventData _axisEventData;

        /// <summary>
        /// Listener handles passed by ref to ListenValueRef in Init and Cleanup, together with the
        /// cached callbacks below.
        /// </summary>
        [NonSerialized] Values.BoolValue _forceValue;
        Action _onForceChangeCallback;
        [NonSerialized] Values.BoolValue _blockValue;
        Action _onBlockChangeCallback;

        [NonSerialized] bool _isStarted;
        [NonSerialized] bool _isSelected;
        /// <summary>
        /// First frame on which submit, cancel and move are processed again after OnSelect.
        /// </summary>
        [NonSerialized] int _startFrame;

        Dictionary<INavigationController, NavigationContext> Contexts => _contexts ?? (_contexts = new Dictionary<INavigationController, NavigationContext>());
        List<INavigationContextView> Views => _views ?? (_views = new List<INavigationContextView>());
        /// <summary>
        /// Reads the Device's IME composition mode and reports Off when no device is reachable;
        /// setting it does nothing without a device.
        /// </summary>
        IMECompositionMode IMECompositionMode
        {
            get => Device?.imeCompositionMode ?? IMECompositionMode.Off;
            set
            {
                if (Device.IsNull())
                {
                    return;
                }
                Device.imeCompositionMode = value;
            }
        }
        AxisEventData AxisEventData => _axisEventData ?? (_axisEventData = new AxisEventData(EventSystem));
        /// <summary>
        /// Cached delegates, so Init and Cleanup hand ListenValueRef the same instance and no new
        /// delegate is made per call.
        /// </summary>
        Action OnForceChangeCallback => _onForceChangeCallback ?? (_onForceChangeCallback = OnForceChange);
        Action OnBlockChangeCallback => _onBlockChangeCallback ?? (_onBlockChangeCallback = OnBlockChange);


        public bool SubmitOnRelease => _submitOnRelease;

        /// <summary>
        /// The value is compared before SetFixed so OnBlockChange runs only on a real change, and
        /// blocking then stops navigation.
        /// </summary>
        public bool BlockNavigation { 
            get => _blockNavigation;
            set
            {
                bool change = _blockNavigation != value;
                _blockNavigation.SetFixed(value);
                if (change) OnBlockChange(); 
            }
        }

        public bool ForceNavigation
        {
            get => _forceNavigation;
            set 
            { 
                bool change = _forceNavigation != value;
                _forceNavigation.SetFixed(value);
                if (change) OnForceChange();
            }
        }

        public bool CheckValidInputControl
        {
            get => _checkValidInputControl;
            set
            {
                _checkValidInputControl.SetFixed(value);
            }
        }


        /// <summary>
        /// The value is stored even before Init, but OnStart and OnStop run only once IsInit is
        /// true; Init then starts or hooks input itself from the stored value. Starting while
        /// blocked logs an error and keeps the old value.
        /// </summary>
        public bool IsStarted
        {
            get => _isStarted;
            set 
            { 
                if (_isStarted == value)
                {
                    return;  
                }
                if (_blockNavigation && value)
                {
                    Debug.LogError("NavigationManager you try to Start navigation but the navigation is blocked", this);
                    return;
                }
                _isStarted = value;
                if (IsInit == false)
                {
                    return;
                }
                if (value)
                {
                    OnStart();
                }
                else
                {
                    OnStop();
                }
            }
        }
        /// <summary>
        /// True between the proxy receiving OnSelect and OnDeselect, that is, while the EventSystem
        /// has the proxy selected.
        /// </summary>
        public bool IsActive => _isSelected;
        

        public bool IsInit { get; private set; }
        internal NavigationManagerProxy Proxy { get; private set; }
        public PlayerInput Player { get; private set; }
        public EventSystem EventSystem { get; private set; }
        /// <summary>
        /// Null-safe chain from the registered PlayerInput to its UI input module and then to that
        /// module's BaseInput.
        /// </summary>
        public InputSystemUIInputModule InputSystemUI => Player.Safe()?.uiInputModule.Safe();
        public BaseInput Device => InputSystemUI?.input.Safe();
        public InputAction TabNavigationInput => _tabNavigation.SafeGetOrDefault();

        /// <summary>
        /// Returns the existing context for the controller, or builds one and announces it to all
        /// views. If the proxy is not selected yet, the new context gets a suspend message with no
        /// event data, so it starts suspended. RefreshActivation then selects the proxy if
        /// navigation is started, because a context now exists.
        /// </summary>
        public NavigationContext RequestContext(INavigationController controller)
        {
            if (Contexts.TryGetValue(controller, out NavigationContext context))
            {
                return context;
            }

            context = Contexts[controller] = NavigationContext.Get(this, controller);

            // Init Registered State
            RegisterContext(context);

            if (IsActive == false)
            {
                this.CallOnStack<INavigableSuspend>(NavigationInterfaceMessage.NavigationSuspend, context, out _);
            }

            RefreshActivation();

            return context;
        }

        /// <summary>
        /// Puts savedContext in place of the controller's current context, which is unregistered
        /// and freed. A context saved for another controller or manager is not reused as is;
        /// savedContext.Pool produces one bound to this manager and controller. If the proxy is
        /// already selected, the restored context gets a resume message, otherwise
        /// RefreshActivation may select the proxy. A null savedContext falls back to
        /// RequestContext, and restoring the context already mapped returns it unchanged.
        /// </summary>
        public NavigationContext RestoreContext(INavigationController controller, NavigationContext savedContext)
        {
            if (savedContext == null)
            {
                return RequestContext(controller);
            }

            Dictionary<INavigationController, NavigationContext> contexts = Contexts;

            bool hasContext = contexts.TryGetValue(controller, out NavigationContext context);
            if (context == savedContext)
            {
                return context;
            }

            if (hasContext) 
            {
                UnRegisterContext(context);
                StaticPooler.Free(context);
            }

            if(savedContext.Controller != controller || this.Equals(savedContext.Manager) == false)
            {
                savedContext.Pool(this, controller, out context);
            }
            else
            {
                context = savedContext;
            }

            contexts[controller] = context;

            // Init Registered State
            RegisterContext(context);

            if (IsActive)
            {
                this.CallOnStack<INavigableResume>(NavigationInterfaceMessage.NavigationResume, context, out _);
            }
            else
            {
                RefreshActivation();
            }

            return context;
        }

        /// <summary>
        /// The entry is removed before the context is freed, then RefreshActivation deselects the
        /// proxy if this was the last context. An unknown controller or an empty map does nothing.
        /// </summary>
        public void ReleaseContext(INavigationController controller)
        {
            if (_contexts.IsNullOrEmpty())
            {
                return;
            }

            if (_contexts.TryGetValue(controller, out NavigationContext context) == false)
            {
                return;
            }

            UnRegisterContext(context);

            _contexts.Remove(controller);

            StaticPooler.Free(context);

            RefreshActivation();
        }

        public void Select(NavigationContext context, INavigable navigable)
        {
            _selectedReference.SafeSetObject(navigable?.gameObject);
        }
        /// <summary>
        /// Adding a view replays every existing context to it and removing one unregisters them
        /// all, so a view sees the same set whether it joins before or after the contexts were
        /// created. Calling with the state the view already has does nothing.
        /// </summary>
        public void Register(INavigationContextView contextView, bool toggle)
        {
            if (_views.SafeContains(contextView) == toggle)
            {
                return;
            }

            if (toggle)
            {
                Views.Add(contextView);
                foreach (NavigationContext context in (_contexts?.Values).Safe())
                {
                    contextView.RegisterContext(context);
                }
            }
            else
            {
                _views.Remove(contextView);
                foreach (NavigationContext context in (_contexts?.Values).Safe())
                {
                    contextView.UnRegisterContext(context);
                }
            }
        }

        /// <summary>
        /// Returns the first context whose Contains accepts item. On a miss it still outputs the
        /// first context but returns false.
        /// </summary>
        public bool TryGetContext(INavigable item, out NavigationContext context)
        {
            if (_contexts.IsNullOrEmpty())
            {
                context = null;
                return false;
            }

            foreach (NavigationContext currentContext in _contexts.Values) 
            {
                if (currentContext.Contains(item))
                {
                    context = currentContext;
                    return true;
                }
            }

            context = _contexts.Values.First();
            return false;
        }

        /// <summary>
        /// Hands out a pooled list of the current contexts; the returned object is disposed by a
        /// using block, as in the methods below.
        /// </summary>
        public PoolableList<NavigationContext> PoolContexts(out List<NavigationContext> contexts)
        {
            return (_contexts?.Values).Pool(out contexts);
        }

        /// <summary>
        /// The proxy slot follows the last enabled proxy and is cleared only by the proxy that
        /// holds it. The first non-null player triggers Init. If an EventSystem sits on the same
        /// GameObject as that player's UI module, it becomes both EventSystem and
        /// EventSystem.current, otherwise the current one is used. Disabling with the active player
        /// runs Cleanup and then clears Player, and any other player is ignored.
        /// </summary>
        internal void RegisterProxy(NavigationManagerProxy proxy, PlayerInput player, bool toggle)
        {
            if (toggle)
            {
                Proxy = proxy;
            }
            else if (Proxy == proxy)
            {
                Proxy = null;
            }

            if (player.IsNull())
            {
                return;
            }
            if (toggle)
            {
                bool init = Player.IsNull();
                Player = player;
                if (InputSystemUI != null && InputSystemUI.TryGetComponent(out EventSystem eventSystem))
                {
                    EventSystem = eventSystem;
                    EventSystem.current = eventSystem;
                }
                else
                {
                    EventSystem = EventSystem.current;
                }

                if (init)
                {
                    Init();
                }
            }
            else
            {
                if (Player != player)
                {
                    return;
                }
                Cleanup();
                Player = null;
            }
        }

        /// <summary>
        /// Ignores context and logs through Log.
        /// </summary>
        internal void LogContext(NavigationContext context, string message, Object target = null, LogType type = LogType.Log, LogOption option = LogOption.None)
        {
            Log(message, target, type, option);
        }
        /// <summary>
        /// Acts only when the context's controller no longer has an entry in _contexts;
        /// ReleaseContext(controller) removes that entry before freeing. It then lets a controller
        /// implementing INavigationControllerReleaseContext react and clears the context's
        /// selection.
        /// </summary>
        internal void ReleaseContext(NavigationContext context)
        {
            if (context.Controller is INavigationController controller && _contexts != null && _contexts.TryGetValue(controller, out NavigationContext currentContext))
            {
                return;
            }

            if (context.Controller is INavigationControllerReleaseContext navController)
            {
                navController.OnReleaseContext(context);
            }

            context.ClearSelect();
        }

        /// <summary>
        /// IsStarted is resolved from the block and force flags while IsInit is still false, so the
        /// setter only stores it. Init then starts directly or hooks the start action to wait for
        /// input, and IsInit is set last.
        /// </summary>
        void Init()
        {
            Log(nameof(Init));
            if (_resetIMOAtInit)
            {
                ResetIMO();
            }

            _blockNavigation.ListenValueRef(this, OnBlockChangeCallback, ref _blockValue, true);
            _forceNavigation.ListenValueRef(this, OnForceChangeCallback, ref _forceValue, true);

            if (BlockNavigation)
            {
                IsStarted = false;
            }
            else if (ForceNavigation)
            {
                IsStarted = true;
            }

            if (IsStarted)
            {
                OnStart();
            }
            else
            {
                RegisterInput(true);
            }
            IsInit = true;
        }
        void OnStart()
        {
            Log(nameof(OnStart));
            if (_resetIMOAtStart)
            {
                ResetIMO();
            }
            // Once started, the stop action is listened to instead of the start action.
            RegisterInput(false);
            RefreshActivation();
        }

        void OnStop()
        {
            Log(nameof(OnStop));
            RegisterInput(true);
            RefreshActivation();
        }

        /// <summary>
        /// IsStarted is cleared while IsInit is still true so that OnStop runs and releases the
        /// event system selection. Both actions are then unhooked and the flag listeners removed.
        /// </summary>
        void Cleanup()
        {
            Log(nameof(Cleanup));
            IsStarted = false;
            _startNavigation.SafeRegisterPerform(OnStartPerformCallback, false);
            _stopNavigation.SafeRegisterPerform(OnStopPerformCallback, false);
            IsInit = false;
            _blockNavigation.ListenValueRef(this, OnBlockChangeCallback, ref _blockValue, false);
            _forceNavigation.ListenValueRef(this, OnForceChangeCallback, ref _forceValue, false);
        }


        // Event System
        public void OnSelect(BaseEventData eventData)
        {
            // Example: a select on frame 100 with a cooldown of 2 gives 102, so IgnoreEvent drops
            // submit, cancel and move on frames 100 and 101.
            _startFrame = Time.frameCount + _startCooldown;
            _isSelected = true;
            OnResume(eventData);
        }
        /// <summary>
        /// Suspends every context, then RefreshActivation selects the proxy again if navigation is
        /// still started and contexts exist.
        /// </summary>
        public void OnDeselect(BaseEventData eventData)
        {
            _isSelected = false;
            Log(nameof(OnDeselect));
            OnSuspend(eventData);
            RefreshActivation();
        }

        public void OnUpdateSelected(BaseEventData eventData)
        {
            // Not gated by IgnoreEvent and carries no input action, so no control check applies.
            this.CallOnStack<INavigableUpdate>(eventData, NavigationInterfaceMessage.NavigationUpdate, out _);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (IgnoreEvent())
            {
                Log($"(SKIP) {nameof(OnSubmit)}");
                return;
            }
            Log(nameof(OnSubmit));
            // Pairs the event with the UI module's submit action so CallOnStack can check its
            // control and look for an input listener.
            this.CallOnStack<INavigableSubmit>(new SEventInput(eventData, InputSystemUI?.submit), NavigationInterfaceMessage.NavigationSubmit, out _);
        }

        public void OnCancel(BaseEventData eventData)
        {
            if (IgnoreEvent())
            {
                Log($"(SKIP) {nameof(OnCancel)}");
                return;
            }
            Log("OnCancel");
            this.CallOnStack<INavigableCancel>(new SEventInput(eventData, InputSystemUI?.cancel), NavigationInterfaceMessage.NavigationCancel, out _);
        }

        public void OnMove(AxisEventData eventData)
        {
            if (IgnoreEvent())
            {
                Log($"(SKIP) {nameof(OnMove)}");
                return;
            }

            Log("OnMove");
            this.CallOnStack<INavigableMove>(new SEventInput(eventData, InputSystemUI?.move), NavigationInterfaceMessage.NavigationMove, out _);
        }
        /// <summary>
        /// Suspend and resume go to every context through ForceCallOnStack, not only to the first
        /// one that handles them.
        /// </summary>
        void OnSuspend(BaseEventData eventData)
        {
            ForceCallOnStack<INavigableSuspend>(eventData, NavigationInterfaceMessage.NavigationSuspend);
        }
        void OnResume(BaseEventData eventData)
        {
            ForceCallOnStack<INavigableResume>(eventData, NavigationInterfaceMessage.NavigationResume);
        }

        /// <summary>
        /// Iterates a pooled list obtained from _views, which is disposed after the loop.
        /// </summary>
        public void RegisterContext(NavigationContext context)
        {
            using (_views.Pool(out List<INavigationContextView> views))
            {
                foreach (INavigationContextView contextView in views)
                {
                    contextView.RegisterContext(context);
                }
            }
        }
        public void UnRegisterContext(NavigationContext context)
        {
            using (_views.Pool(out List<INavigationContextView> views))
            {
                foreach (INavigationContextView contextView in views)
                {
                    contextView.UnRegisterContext(context);
                }
            }
        }

        /// <summary>
        /// Passing true hooks the start action and unhooks the stop action, and false does the
        /// opposite, so only the action that can change the current state is listened to.
        /// </summary>
        void RegisterInput(bool start)
        {
            _startNavigation.SafeRegisterPerform(OnStartPerformCallback, start);
            _stopNavigation.SafeRegisterPerform(OnStopPerformCallback, !start);
        }

        Action<InputAction> OnStartPerformCallback => _onStartPerformCallback ?? (_onStartPerformCallback = OnStartPerform);
        private Action<InputAction> _onStartPerformCallback;
        /// <summary>
        /// Ignored while blocked, which would otherwise make the IsStarted setter log an error.
        /// </summary>
        void OnStartPerform(InputAction action)
        {
            if (BlockNavigation)
            {
                return;
            }

            Log($"{nameof(OnStartPerform)}  {action.activeControl} {action.phase}");
            IsStarted = true;
        }

        Action<InputAction> OnStopPerformCallback => _onStopPerformCallback ?? (_onStopPerformCallback = OnStopPerform);
        private Action<InputAction> _onStopPerformCallback;
        /// <summary>
        /// Forced navigation cannot be stopped by input unless it is also blocked.
        /// </summary>
        void OnStopPerform(InputAction action)
        {
            if (ForceNavigation && BlockNavigation == false)
            {
                return;
            }

            Log($"{nameof(OnStopPerform)}  {action.activeControl} {action.phase}");
            IsStarted = false;
        }

        /// <summary>
        /// The event system is driven only while navigation is started and at least one context
        /// exists.
        /// </summary>
        void RefreshActivation()
        {
            bool toggle = IsStarted && _contexts.IsNullOrEmpty() == false;
            RegisterEventSystem(toggle);
        }
        /// <summary>
        /// Sets sendNavigationEvents, then selects or deselects the proxy GameObject to match
        /// toggle. If the EventSystem is in the middle of a selection, the call is retried through
        /// DelayUpdateCall, and removing before adding keeps at most one retry pending. Nothing
        /// changes when the proxy is already in the wanted state, and deselection happens only when
        /// the proxy is the current selection.
        /// </summary>
        void RegisterEventSystem(bool toggle)
        {
            EventSystem eventSystem = EventSystem;
            GameObject target = Proxy?.gameObject.Safe();
            if (eventSystem == null || target == null)
            {
                return;
            }
            
            eventSystem.sendNavigationEvents = toggle;
            if (eventSystem.alreadySelecting)
            {
                SafeEditorUtility.DelayUpdateCall -= RefreshActivation;
                SafeEditorUtility.DelayUpdateCall += RefreshActivation;
                return;
            }

            if (toggle == IsActive)
            {
                return;
            }

            if (toggle)
            {
                // With _skipIMOOn set and IME composition On, activation is abandoned and
                // navigation stopped, which runs this method again with toggle false.
                if (SkipEventSystem(eventSystem))
                {
                    Log($"Skip Activation due to IMECompositionMode={IMECompositionMode}", type: LogType.Warning);
                    IsStarted = false;
                    return;
                }
                eventSystem.SetSelectedGameObject(target);
            }
            else if(eventSystem.currentSelectedGameObject == target)
            {
                eventSystem.SetSelectedGameObject(null);
            }
        }
        /// <summary>
        /// True until _startFrame is reached.
        /// </summary>
        bool IgnoreEvent()
        {
            return _startFrame > Time.frameCount;
        }
        bool SkipEventSystem() 
        {  
            EventSystem eventSystem = EventSystem;
            return eventSystem.IsNotNull() && SkipEventSystem(eventSystem); 
        }
        /// <summary>
        /// Applies only when _skipIMOOn is set, and then skips while IME composition is On.
        /// </summary>
        bool SkipEventSystem(EventSystem eventSystem)
        {
            if (_skipIMOOn == false)
            {
                return false;
            }
            return IMECompositionMode == IMECompositionMode.On;
        }

        /// <summary>
        /// Delivers to every context, whatever the event's used state or controls, and returns true
        /// if any context handled it.
        /// </summary>
        bool ForceCallOnStack<T>(NavigationManager.SEventInput eventInput, NavigationInterfaceMessage.MessageFunction<T> functor)
        {
            bool success = false;
            using ((_contexts?.Values).Pool(out List<NavigationContext> contexts))
            {
                foreach (NavigationContext context in contexts)
                {
                    success |= this.CallOnStack(eventInput, functor, context, out _);
                }
            }
            return success;
        }
        /// <summary>
        /// Delivers to the first context, in _contexts order, whose stack handles the message. An
        /// event already used, an empty map, or an invalid active control while
        /// CheckValidInputControl is set gives false. If any context has an input listener for the
        /// action, the message is not sent at all and false is returned.
        /// </summary>
        bool CallOnStack<T>(NavigationManager.SEventInput eventInput, NavigationInterfaceMessage.MessageFunction<T> functor, out T listener)
        {
            if (eventInput.eventData.used)
            {
                listener = default;
                return false;
            }

            if (_contexts.IsNullOrEmpty())
            {
                listener = default;
                return false;
            }

            InputAction action = eventInput.inputAction;

            if (action is not null && CheckValidInputControl && action.SafeIsActiveControlValid() == false)
            {
                listener = default;
                return false;
            }

            using (_contexts.Values.Pool(out List<NavigationContext> contexts))
            {
                foreach (NavigationContext context in contexts)
                {
                    if (context.TryGetListener(action, out INavigableInputListener inputListener))
                    {
                        listener = default;
                        return false;
                    }
                }

                foreach (NavigationContext context in contexts)
                {
                    if(this.CallOnStack(eventInput, functor, context, out listener))
                    {
                        return true;
                    }
                }
                
            }
            listener = default;
            return false;
        }

        bool CallOnStack<T>(NavigationInterfaceMessage.MessageFunction<T> functor, NavigationContext context, out T listener)
        {
            return CallOnStack<T>(default, functor, context, out listener);
        }
        /// <summary>
        /// The event data and action are set on the context for the call, and the object returned
        /// by SetEventData is disposed afterward.
        /// </summary>
        bool CallOnStack<T>(NavigationManager.SEventInput eventInput, NavigationInterfaceMessage.MessageFunction<T> functor, NavigationContext context, out T listener)
        {
            using (context.SetEventData(eventInput.eventData, eventInput.inputAction))
            {
                return context.CallOnStack(functor, out listener);
            }
        }
        /// <summary>
        /// Prefixes each message with the current frame number, and does nothing when _log is off.
        /// </summary>
        void Log(string message, Object target = null, LogType type = LogType.Log, LogOption option = LogOption.None)
        {
            if (_log == false)
            {
                return;
            }
            Debug.LogFormat(type, option, this, "[NavigationManager](Frame:{0}) {1}", Time.frameCount, message);
        }

        /// <summary>
        /// Refreshes activation because SkipEventSystem depends on the IME mode.
        /// </summary>
        void ResetIMO()
        {
            IMECompositionMode = IMECompositionMode.Auto;
            RefreshActivation();
        }

        /// <summary>
        /// Only ever stops navigation: true stays true only while not blocked.
        /// </summary>
        void OnBlockChange()
        {
            IsStarted &= !BlockNavigation;
        }

        /// <summary>
        /// Only ever starts navigation, and only when forced and SafeCanExecute allows it.
        /// </summary>
        void OnForceChange()
        {
            IsStarted |= ForceNavigation && this.SafeCanExecute();
        }
        /// <summary>
        /// Pairs event data with the input action that produced it. The implicit conversions let
        /// plain BaseEventData be passed where an action is optional, with a null action.
        /// </summary>
        struct SEventInput
        {
            public BaseEventData eventData;
            public InputAction inputAction;

            public SEventInput(BaseEventData eventData, InputAction inputAction)
            {
                this.eventData = eventData;
                this.inputAction = inputAction;
            }

            public SEventInput(BaseEventData eventData) : this(eventData, null) { }

            public static implicit operator SEventInput(BaseEventData eventData) => new SEventInput(eventData);
            public static implicit operator BaseEventData(SEventInput eventInput) => eventInput.eventData;
        }
    }
}
