/*
 * Resolves conflicts between input actions that share a control, and registers itself with
 * ActionConflictResolver from Awake to OnDestroy. While enabled, it builds a map from each control
 * to the actions bound to it across the maps in _mapPriority and keeps only controls that two or
 * more actions share. It sorts each list by a static priority, cached per action and control.
 * IsControlValid and TryGetValidAction combine that order with a score taken from each action's
 * phase and listeners. The map is rebuilt whenever the PlayerInput's controls change, and its
 * pooled lists are returned on disable.
 */
using System;
using System.Linq;
using Rentetor.Tools.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    public class InputActionPriorityResolver : MonoBehaviour, IActionConflictResolver
    {
        const string HoldInteraction = "Hold";
        private Dictionary<InputControl, PoolableList<InputAction>> ConflictControlMaps
        {
            get => _conflictControlMaps ??= new Dictionary<InputControl, PoolableList<InputAction>>();
        }
        private PriorityCache Cache { get => _priorityCache ??= new PriorityCache(); }

        /// <summary>
        /// When set, PassThrough actions are left out of the conflict map entirely.
        /// </summary>
        [SerializeField] private bool _ignorePassThrough = true;

        [SerializeField] private PlayerInput _player;
        [SerializeField] private List<InputActionMapValue> _mapPriority;
        /// <summary>
        /// Any control that one of this action's bindings matches is excluded from the conflict
        /// map.
        /// </summary>
        [SerializeField] private InputAction _ignoredControls;

        private Dictionary<InputControl, PoolableList<InputAction>> _conflictControlMaps;
        private PriorityCache _priorityCache;

        /// <summary>
        /// Holds the static ordering data for one action on one control: whether it has a binding
        /// for that control, that binding with its interactions merged, its map's index in
        /// _mapPriority, and the action's index within its map.
        /// </summary>
        private struct SPriority
        {
            public bool anyBinding;
            public InputBinding binding;
            public int mapPriority;
            public int indexInMap;
        }
        /// <summary>
        /// A two-level cache of SPriority values, keyed by action and then by control; Clear
        /// empties the per-control entries but keeps the action keys.
        /// </summary>
        private class PriorityCache
        {
            private Dictionary<InputAction, PriorityKeyCache> _priorityCache;
            private Dictionary<InputAction, PriorityKeyCache> Cache { get => _priorityCache ??= new Dictionary<InputAction, PriorityKeyCache>(100); }
            
            public SPriority Get(InputAction action, InputControl key, InputActionPriorityResolver resolver)
            {
                Cache.TryGetOrCreateValue(action, out var keyCache);
                if (!keyCache.Entries.TryGetValue(key, out var priority))
                {
                    var anyBinding = action.TryGetBindingForControl(key, out var binding , out int _);
                    resolver.TryGetPriority(action.actionMap, out var mapPriority);
                    var indexInMap = action.actionMap.actions.IndexOf(action.Equals);
                    // Binding interactions take precedence; when they are empty, the action's own
                    // interactions are written into overrideInteractions, so the Hold check in
                    // ComparePriority sees either source and never a null string. InputBinding is
                    // a struct, so only the cached copy changes.
                    string interaction = binding.effectiveInteractions;
                    if (interaction.IsNullOrEmpty())
                        interaction = action.interactions ?? string.Empty;
                    binding.overrideInteractions = interaction;
                    priority = new SPriority { anyBinding = anyBinding, binding = binding , mapPriority = mapPriority, indexInMap = indexInMap };
                    keyCache.Entries[key] = priority;
                }
                return priority;
            }
            public void Clear()
            {
                if (_priorityCache.IsNullOrEmpty())
                    return;
                foreach (var item in _priorityCache.Values)
                {
                    item?.Entries.Clear();
                }
            }
        }
        private class PriorityKeyCache
        {
            private Dictionary<InputControl, SPriority> _entries;

            public Dictionary<InputControl, SPriority> Entries { get => _entries ??= new Dictionary<InputControl, SPriority>(10); }
        }

        public bool IsValid(InputAction action)
        {
            return true;
        }
        public bool IsControlValid(InputAction action, InputControl activeControl)
        {
            // A control without a conflict list, or an action missing from the list, is always
            // allowed.
            if (_conflictControlMaps == null || !_conflictControlMaps.TryGetValue(activeControl, out var actions))
                return true;
            if (!actions.List.Contains(action))
                return true;
            // Walks the list in sorted order until it reaches the action. Any earlier action with
            // a higher score blocks it, and so does an earlier enabled action with an equal score.
            // For example, with list [A, B], B scoring 14 and A scoring 12, B is valid; with both
            // at 12 and A enabled, B is blocked.
            foreach (var item in actions.List)
            {
                if (item == action)
                    return true;
                var comparTo = ComparePriorityInteraction(item, action);
                if (comparTo > 0)
                    return false;
                else if (comparTo == 0 && item.enabled)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Picks the enabled action with the highest score, and ties keep the earliest in sorted
        /// order because the comparison is strict. Returns false when the control has no conflict
        /// list, has no enabled action, or the winner scores 0.
        /// </summary>
        public bool TryGetValidAction(InputControl control, out InputAction action)
        {
            action = null;
            int interactionPriority = 0;
            if (control == null)
                return false;
            if (ConflictControlMaps.TryGetValue(control, out var actions))
            {
                foreach (var item in actions.List)
                {
                    if (item.SafeIsEnabled())
                    {
                        var priorityInteraction = GetInteractionPriority(item);
                        if (action == null || priorityInteraction > interactionPriority)
                        {
                            interactionPriority = priorityInteraction;
                            action = item;
                        }
                    }
                }
                return interactionPriority > 0;
            }
            return false;
        }

        private void Awake()
        {
            ActionConflictResolver.AddResolver(this);
        }
        private void OnDestroy()
        {
            ActionConflictResolver.RemoveResolver(this);
        }
        /// <summary>
        /// The ignored-control action is enabled and the map built before the change callback is
        /// subscribed; OnDisable undoes these steps in reverse.
        /// </summary>
        private void OnEnable()
        {
            _ignoredControls.Enable();
            UpdateControlMap();
            Register(true);
        }
        private void OnDisable()
        {
            Register(false);
            ClearMap();
            ClearCache();
            _ignoredControls.Disable();
        }
        private void Register(bool toggle)
        {
            if(toggle)
                _player.onControlsChanged += Player_onControlsChanged;
            else
                _player.onControlsChanged -= Player_onControlsChanged;
        }
        private void Player_onControlsChanged(PlayerInput player)
        {
            UpdateControlMap();
        }
        /// <summary>
        /// Finds the map's position in _mapPriority by reference, or gives -1 and false when the
        /// map is absent or null.
        /// </summary>
        private bool TryGetPriority(InputActionMap map, out int index)
        {
            if (map == null)
            {
                index = -1;
                return false;
            }
            for (int i = 0, count = _mapPriority.SafeCount(); i < count; i++)
            {
                var actionMap = _mapPriority.SafeGet(i).SafeGetMap();
                if (map == actionMap)
                {
                    index = i;
                    return true;
                }
            }
            index = -1;
            return false;
        }
        private int ComparePriorityInteraction(InputAction action1, InputAction action2)
        {
            var interactionPriority1 = GetInteractionPriority(action1);
            var interactionPriority2 = GetInteractionPriority(action2);
            return interactionPriority1.CompareTo(interactionPriority2);
        }
        /// <summary>
        /// Scores from 0 to 18: 10 if anything listens for perform, plus a phase weight. While the
        /// action has an active control the weight comes from its phase (waiting 1, started 2,
        /// performed 4, canceled 8); otherwise it comes from this frame's release (8), perform (4)
        /// or press (2), else 1. Listeners therefore outweigh any phase: a started action with
        /// listeners scores 12, a canceled one without scores 8.
        /// </summary>
        private int GetInteractionPriority(InputAction action)
        {
            int basePriority = action.SafeHasAnyPerformListeners() ? 10 : 0;
            if (action.activeControl != null)
            {
                return action.phase switch
                {
                    InputActionPhase.Disabled => basePriority,
                    InputActionPhase.Waiting => 1 + basePriority,
                    InputActionPhase.Started => 2 + basePriority,
                    InputActionPhase.Performed => 4 + basePriority,
                    InputActionPhase.Canceled => 8 + basePriority,
                    _ => basePriority
                };
            }
            if (action.WasReleasedThisFrame())
                return 8 + basePriority;
            if (action.WasPerformedThisFrame())
                return 4 + basePriority;
            if (action.WasPressedThisFrame())
                return 2 + basePriority;
            return 1 + basePriority;
        }
        private int ComparePriority(InputBinding binding1, InputBinding binding2)
        {
            // Ranks composite-part bindings above plain ones, then bindings whose interactions
            // contain Hold above the rest; Compare negates the result so higher ranks sort first.
            int comparePart = binding1.isPartOfComposite.CompareTo(binding2.isPartOfComposite);

            if (comparePart != 0)
                return comparePart;
            return binding1.effectiveInteractions.Contains(HoldInteraction).CompareTo(binding2.effectiveInteractions.Contains(HoldInteraction));
        }
        private bool IsActionIgnored(InputAction inputAction)
        {
            return _ignorePassThrough && inputAction.type == InputActionType.PassThrough;
        }
        private bool IsControlIgnored(InputControl inputControl)
        {
            return _ignoredControls.GetBindingForControl(inputControl).HasValue;
        }
        /// <summary>
        /// Rebuilds the conflict lists from scratch but keeps the cached priorities, which only
        /// ClearCache drops; CallOnValidChange runs once the lists are sorted.
        /// </summary>
        private void UpdateControlMap()
        {
            ClearMap();
            var controlMaps = ConflictControlMaps;
            Fill(controlMaps);
            Sort(controlMaps);
            InputSystemUtilities.CallOnValidChange();
        }
        /// <summary>
        /// Visits maps in _mapPriority order and adds each action to the list of every control it
        /// resolves to, skipping ignored actions and controls.
        /// </summary>
        private void Fill(Dictionary<InputControl, PoolableList<InputAction>> controlMaps)
        {
            foreach (var item in _mapPriority)
            {
                var targetMap = item.SafeGetMap();
                if (targetMap == null)
                    continue;
                foreach (var action in targetMap)
                {
                    if (IsActionIgnored(action))
                        continue;
                    foreach (var control in action.controls)
                    {
                        if (IsControlIgnored(control))
                            continue;
                        if (controlMaps.TryGetValue(control, out var list))
                        {
                            list.List.Add(action);
                        }
                        else
                        {
                            list = PoolableList<InputAction>.Pool();
                            list.List.Add(action);
                            controlMaps[control] = list;
                        }
                    }
                }
            }
        }
        private void Sort(Dictionary<InputControl, PoolableList<InputAction>> controlMaps)
        {
            // The keys are copied to a pooled list first because entries are removed during the
            // loop.
            using var keys = controlMaps.Keys.Pool();
            foreach (var key in keys.List)
            {
                if (controlMaps.TryGetValue(key, out var list))
                {
                    // A single action means there is no conflict, so its list goes back to the
                    // pool and the control is dropped.
                    if (list.List.SafeCount() <= 1)
                    {
                        list.Free();
                        controlMaps.Remove(key);
                        continue;
                    }
                    list.List.Sort((InputAction a1, InputAction a2) =>
                    {
                        var p1 = Cache.Get(a1, key, this);
                        var p2 = Cache.Get(a2, key, this);
                        return Compare(p1, p2);
                    });
                }
            }
        }
        /// <summary>
        /// The sort order, earliest first, is: actions with a binding for the control, then
        /// composite bindings, then Hold bindings, then a lower map index in _mapPriority, then a
        /// lower index within the map. Example: plain bindings from maps at indices 0 and 2 give
        /// ComparePriority 2.CompareTo(0) = 1, negated to -1, so the index-0 action sorts first.
        /// </summary>
        private int Compare(SPriority p1, SPriority p2)
        {
            int comparPart = p1.anyBinding.CompareTo(p2.anyBinding);
            if (comparPart != 0)
                return -comparPart;
            
            int comparPriority = ComparePriority(p1.binding, p2.binding);
            if (comparPriority != 0)
                return -comparPriority;

            return -ComparePriority(p1, p2);
        }
        private int ComparePriority(SPriority p1, SPriority p2)
        {
            int comparMap = p2.mapPriority.CompareTo(p1.mapPriority);
            if (comparMap != 0)
                return comparMap;
            return p2.indexInMap.CompareTo(p1.indexInMap);
        }
        /// <summary>
        /// Returns every pooled list before clearing the dictionary.
        /// </summary>
        private void ClearMap()
        {
            var controlMaps = ConflictControlMaps;
            foreach (var map in controlMaps.Values)
            {
                map.Free();
            }
            controlMaps.Clear();
        }
        private void ClearCache()
        {
            _priorityCache?.Clear();
        }
        /// <summary>
        /// Runs only when the component can execute and is active and enabled; clearing the cache
        /// first makes the rebuild re-read map order, indices and bindings.
        /// </summary>
        private void RecomputeCache()
        {
            if (!this.SafeCanExecute()|| !isActiveAndEnabled)
                return;
            ClearCache();
            UpdateControlMap();
        }
        /// <summary>
        /// Lists each conflicting control's path with its enabled actions as map/action names, in
        /// sorted order.
        /// </summary>
        private List<(string, List<string>)> ConflictControls => ConflictControlMaps.Select(control => (control.Key.path, control.Value.List.Where(action => action.enabled).Select(action => $"{action.actionMap.name}/{action.name}").ToList())).ToList();
    }
}
