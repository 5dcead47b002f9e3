/*
 * Null-tolerant extension methods over the Unity Input System, plus shared static state. Controls
 * can be marked consumed through SafeConsume; a one-shot onBeforeUpdate handler clears the marks,
 * so a mark lasts until the next input update begins, and validity checks that take checkConsume
 * reject marked controls. SafeRegisterPerform keeps one combined callback per action and
 * subscribes a single performed handler that queues the action. The queue is flushed through
 * InputSystemUtilities.DispatchAfterInputSystemUpdate, and each queued action is rechecked before
 * its callbacks run. The remaining methods look up bindings, controls and display strings, many of
 * them guarding against null.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools;
using Unity.Collections;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
	public static class InputSystemExtensions
	{
		/// <summary>
		/// Controls marked consumed during the current input update; InputSystem_onBeforeUpdate
		/// empties the set.
		/// </summary>
		static HashSet<InputControl> ConsumeControls { get; set; } = new HashSet<InputControl>();
		/// <summary>
		/// One combined callback per action. A key is added on the first registration and removed
		/// when the last callback is removed.
		/// </summary>
		static Dictionary<InputAction, Action<InputAction>> PerformCallbacks { get; set; } = new Dictionary<InputAction, Action<InputAction>>(64);
		/// <summary>
		/// Performed actions that are queued for the next deferred dispatch.
		/// </summary>
		static List<InputAction> DispatchInputAction { get; set; } = new List<InputAction>(16);

		static Action _onDispatchPerformCallback = null;
		static Action OnDispatchPerformCallback => _onDispatchPerformCallback ??= OnDispatchPerform;

		/// <summary>
		/// Runs on each performed event of a registered action. Only the event that finds the queue
		/// empty schedules OnDispatchPerform, so several actions performed before the dispatch runs
		/// share one flush.
		/// </summary>
		static void Action_Performed(InputAction.CallbackContext ctx)
    {
      var action = ctx.action;
      if(!PerformCallbacks.TryGetValue(action, out var onPerform)) return;
      
      var dispatch = DispatchInputAction.IsNullOrEmpty();
      DispatchInputAction.Add(action);
      if(!dispatch) return;
      Rentetor.Tools.Inputs.InputSystemUtilities.DispatchAfterInputSystemUpdate(OnDispatchPerformCallback);

    }

		static void OnDispatchPerform()
		{
			using var _ = DispatchInputAction.Pool(out var actions);
			// The shared queue is cleared before any callback runs, so a perform raised from a
			// callback finds the queue empty and schedules a new dispatch.
			DispatchInputAction.Clear();
			foreach (var action in actions)
				DispatchedActionPerform(action);
		}

		static void DispatchedActionPerform(InputAction action)
		{
			// The active control is checked when the dispatch runs, not when the event fired, so a
			// control that has been consumed or rejected by then skips the callbacks.
			if (!action.SafeIsActiveControlValid(true)) return;
      
			// Looked up again because listeners may have been removed while the action waited in
			// the queue.
			if(!PerformCallbacks.TryGetValue(action, out var onPerform)) return;
			
			onPerform(action);
		}

		/// <summary>
		/// Return true is action map found
		/// </summary>
		/// <param name="action"></param>
		/// <param name="map"></param>
		/// <returns></returns>
		public static bool SafeTryGetMap(this InputAction action, out InputActionMap map)
    {
      map = action?.actionMap;
      return map is not null;
    }

		/// <summary>
		/// Return true is action map found
		/// </summary>
		/// <param name="action"></param>
		/// <param name="map"></param>
		/// <returns></returns>
		public static bool SafeTryGetMap(this InputActionReference action, out InputActionMap map)
    {
      return SafeTryGetMap(action.Safe()?.action, out map);
    }

    public static bool SafeIsEnabled(this InputAction action) => action is { enabled: true };

    public static bool SafeIsEnabled(this InputActionReference action) => action != null && action.action.SafeIsEnabled();

    public static bool SafeIsEnabled(this InputActionMap map) => map is { enabled: true };

    /// <summary>
    /// Reports whether the map has an enabled action other than except. A disabled map gives false,
    /// and a null or disabled except gives the map's own state. Otherwise the actions are scanned,
    /// so a map whose only enabled action is except gives false.
    /// </summary>
    public static bool SafeIsEnabledExcept(this InputActionMap map, InputAction except)
    {
      var res = map.SafeIsEnabled();
      if(!res)          return res;
      
      if(!except.SafeIsEnabled()) return res;
      
      foreach (var action in map) 
      {
        if(ReferenceEquals(action, except)) continue;
        if(action.enabled) return true;
      }

      return false;
    }

    public static void SafeSetEnable(this InputAction action, bool toggle)
    {
      if(action is null) return;
      
			if(toggle) action.Enable();
			else action.Disable();
		}

    public static void SafeSetEnable(this InputActionReference action, bool toggle)
    {
      if(action == null) return;
			
			action.action.SafeSetEnable(toggle);
		}

    public static void SafeSetEnable(this InputActionMap map, bool toggle)
    {
      if(map is null) return;
      
			if(toggle) map.Enable();
			else map.Disable();
		}

    /// <summary>
    /// The validity and consume check comes first, so a null action returns false without calling
    /// WasPerformedThisFrame.
    /// </summary>
    public static bool SafeIsTriggerred(this InputAction action) => action.SafeIsActiveControlValid(true) && action.WasPerformedThisFrame();

    public static bool SafeIsTriggerred(this InputActionReference action) => action != null && action.action.SafeIsTriggerred();
    
    public static bool SafeConsumeActiveControl(this InputAction action) => action is not null && action.activeControl.SafeConsume();

    /// <summary>
    /// Removes itself before clearing, so it fires once for each update in which something was
    /// consumed.
    /// </summary>
    static void InputSystem_onBeforeUpdate()
    {
      InputSystem.onBeforeUpdate -= InputSystem_onBeforeUpdate;
      ConsumeControls.Clear();
    }

    public static bool SafeConsume(this InputControl control)
    {
      // Subscribes the one-shot cleanup only when the set is empty, that is, on the first consume
      // since the last clear, so the handler is never added twice.
      if (ConsumeControls.IsNullOrEmpty()) InputSystem.onBeforeUpdate += InputSystem_onBeforeUpdate;
      // HashSet.Add returns false for a control that is already in the set, so only the first
      // consumer in an update gets true.
      if (!ConsumeControls.Add(control)) return false;
      
      return true;
    }

    public static bool SafeIsControlValid(this InputAction action, InputControl control)
    {
      if (action == null || control == null) return false;

      return Rentetor.Tools.Inputs.ActionConflictResolver.IsControlValid(action, control);
    }

    /// <summary>
    /// With checkConsume, a consumed control is rejected before the resolver is asked.
    /// </summary>
    public static bool SafeIsControlValid(this InputAction action, InputControl control, bool checkConsume)
    {
      if (checkConsume && control.SafeIsConsume()) return false;
      
      return action.SafeIsControlValid(control);
    }

    public static bool SafeIsConsume(this InputControl control)
    {
      if (control == null) return false;
      return ConsumeControls?.Contains(control) ?? false;
    }

    /// <summary>
    /// Uses the action's current activeControl; a null action or no active control gives false.
    /// </summary>
    public static bool SafeIsActiveControlValid(this InputAction action) => SafeIsControlValid(action, action?.activeControl);

    public static bool SafeIsActiveControlValid(this InputAction action, bool checkConsume) => SafeIsControlValid(action, action?.activeControl, checkConsume);

    public static bool SafeIsActiveControlValid(this InputActionReference action) => action != null && action.action.SafeIsActiveControlValid();

    public static bool SafeIsActiveControlConsume(this InputAction action) => action is not null && action.activeControl.SafeIsConsume();

    public static bool SafeTryGetValidAction(this InputControl control, out InputAction inputAction)
    {
      inputAction = null;
      if (control is null) return false;
      return Rentetor.Tools.Inputs.ActionConflictResolver.TryGetValidAction(control, out inputAction);
    }

    public static bool SafeTryGetValidControl(this InputAction action, out InputControl validControl, bool includeMissingDevices = false)
    {
      if (action is null)
      {
        validControl = null;
        return false;
      }
      return Rentetor.Tools.Inputs.ActionConflictResolver.TryGetValidControl(action, out validControl, includeMissingDevices);
    }

    public static bool SafeHasAnyValidControl(this InputAction action, bool includeMissingDevices = false)
    {
      if (action is null) return false;
      return action.SafeTryGetValidControl(out var m, includeMissingDevices);
    }

    /// <summary>
    /// Rents a pooled list and fills it; callers in this file release it with using once they are
    /// done.
    /// </summary>
    public static PoolableList<InputControl> SafePoolControls(this InputAction action, out List<InputControl> resolved, bool includeMissingDevices = false)
    {
      var pool = PoolableList<InputControl>.Pool(out resolved);
      SafeFillControls(action, resolved, includeMissingDevices);
      return pool;
    }

    public static void SafeFillControls(this InputAction action, List<InputControl> resolved, bool includeMissingDevices = false)
    {
      if (action is null) return;
      resolved.AddRangeNotNullNoDuplicate(action.controls);
      if (!includeMissingDevices) return;

      // Reached only with includeMissingDevices; every binding path is then tried against every
      // missing device.
      using var _ = Rentetor.Tools.Inputs.InputSystemUtilities.PoolMissingDevices(out var missingDevices);
      if (missingDevices.IsNullOrEmpty()) return;
      
      foreach (var binding in action.bindings)
        foreach (var device in missingDevices)
          SafeFillControls(device, binding, resolved);
      }

    public static PoolableList<InputControl> SafePoolControls(this InputControl control, InputBinding binding, out List<InputControl> resolved)
    {
      var pool = PoolableList<InputControl>.Pool(out resolved);
      SafeFillControls(control, binding, resolved);
      return pool;
    }

    public static void SafeFillControls(this InputControl control, InputBinding binding, List<InputControl> resolved)
    {
      if (control is null) return;
      // effectivePath is the override path when one is set, otherwise the binding's path.
      var effectivePath = binding.effectivePath;
      // For a device added to the system, every matching control is collected; otherwise only the
      // single result of TryFindControl is kept.
      if (control.device.added)
      {
        // A native list on the temp allocator; the finally block disposes it even when the lookup
        // throws.
        var matchedControls = new InputControlList<InputControl>(Allocator.Temp);
        try
        {
          InputControlPath.TryFindControls(control, effectivePath, ref matchedControls);
          resolved.AddRangeNotNullNoDuplicate(matchedControls);
        }
        finally
        {
          matchedControls.Dispose();
        }
      }
      else
      {
        var matchedControl = InputControlPath.TryFindControl(control, binding.effectivePath);
        resolved.AddNotNullNoDuplicate(matchedControl);
      }
    }

    public static bool SafeHasAnyValidControl(this InputActionReference action) => action != null && action.action.SafeHasAnyValidControl();

    /// <summary>
    /// GetBindingIndexForControl gives -1 when no binding resolves to the control, and a null
    /// action is mapped to -1 as well.
    /// </summary>
    public static bool TryGetBindingForControl(this InputAction action, InputControl control, out InputBinding binding, out int index)
    {
      index = action?.GetBindingIndexForControl(control) ?? -1;
      if (index < 0)
      {
        binding = default;
        return false;
      }
      binding = action.bindings[index];
			return true;
    }

    /// <summary>
    /// Walks up the parent chain of child and returns true if parent is met; a control is not its
    /// own parent. For example, a gamepad is found as the parent of its left stick's x axis after
    /// two steps.
    /// </summary>
    public static bool IsParentOf(this InputControl parent, InputControl child)
    {
      do
      {
        child = child?.parent;
        if (parent == child) return true;
      }
      while (child is not null);
      return false;
    }

    /// <summary>
    /// True for the same control, or when either one is an ancestor of the other, so a stick
    /// matches its own x axis.
    /// </summary>
    public static bool Match(this InputControl control, InputControl match)
    {
      if (control == match) return true;
      return control.IsParentOf(match) || match.IsParentOf(control);
    }

    public static bool TryGetMatch(this InputControl control, ReadOnlyArray<InputControl> controls, out InputControl match)
    {
      foreach (var inputControl in controls)
        if (control.Match(inputControl))
        {
          match = inputControl;
          return true;
        }
      match = null;
      return false;
    }

    /// <summary>
    /// Resolves the mask first by its id; if that finds nothing, it falls back to GetBindingIndex
    /// with the whole mask.
    /// </summary>
    public static bool TryGetBindingByMask(this InputAction action, InputBinding bindingMask, out InputBinding binding, out int bindingIndex)
    {
      if (action == null)
      {
				binding = default;
				bindingIndex = -1;
				return false;
      }
      
      if (action.TryGetBindingById(bindingMask.id, out binding, out bindingIndex)) return true;
      
      bindingIndex = action.GetBindingIndex(bindingMask);
			if (bindingIndex < 0) return false;
			
      binding = action.bindings[bindingIndex];
			return true;
    }

    public static bool TryGetBindingById(this InputAction action, string bindingId, out InputBinding binding, out int bindingIndex)
    {
      // An id that does not parse as a Guid, including null or empty, finds nothing.
      if (Guid.TryParse(bindingId, out var guid)) return action.TryGetBindingById(guid, out binding, out bindingIndex);

      binding = default;
			bindingIndex = -1;
			return false;
    }

    public static bool TryGetBindingById(this InputAction action, Guid bindingId, out InputBinding binding, out int bindingIndex)
    {
      var bindings = action.bindings;
      // A linear scan in which the first binding with an equal id wins; bindingIndex is -1 if none
      // does.
      for (bindingIndex = 0; bindingIndex < bindings.Count; bindingIndex++)
      {
        binding = bindings[bindingIndex];
        if (binding.id == bindingId) return true;
      }

      binding = default;
			bindingIndex = -1;
			return false;
    }

    public static bool TryGetControlForBinding(this InputAction action, InputBinding bindingMask, out InputControl control, out InputBinding binding, out int bindingIndex)
    {
      control = null;
      return action.TryGetBindingByMask(bindingMask, out binding, out bindingIndex) && action.TryGetControlForBinding(bindingIndex, out control, out binding);
    }

    /// <summary>
    /// Scans the controls the action resolves now, without missing devices, and returns the first
    /// whose binding index equals bindingIndex. A binding with no resolved control gives false.
    /// </summary>
    public static bool TryGetControlForBinding(this InputAction action, int bindingIndex, out InputControl control, out InputBinding binding)
    {
      if(bindingIndex < 0 || action == null || action.bindings.Count <= 0)
      {
        control = null;
				binding = default;
				return false;
      }

      using var _ = action.SafePoolControls(out var controls);
      foreach (var currentControl in controls)
        if(action.TryGetBindingForControl(currentControl, out binding, out var index) 
					&& bindingIndex == index)
        {
          control = currentControl;
					return true;
        }

      control = null;
			binding = default;
			return false;
    }

    public static TValue SafeReadValue<TValue>(this InputAction action) where TValue : struct
    {
      if (action is null) return default;
      return action.ReadValue<TValue>();
    }

    public static TValue SafeReadValue<TValue>(this InputActionReference action) where TValue : struct
    {
      if (action == null) return default;
      return action.action.SafeReadValue<TValue>();
    }

    /// <summary>
    /// Requires the action to be in progress and its active control to be valid and not consumed.
    /// </summary>
    public static bool SafeIsInProgress(this InputAction action) => action is not null && action.IsInProgress() && action.SafeIsActiveControlValid(true);

    /// <summary>
    /// Reads only while SafeIsInProgress holds, so input from a consumed or invalid control is
    /// reported as false with a default value.
    /// </summary>
    public static bool SafeTryReadValue<TValue>(this InputAction action, out TValue value) where TValue : struct
    {
      if (!action.SafeIsInProgress())
      {
        value = default;
        return false;
      }

      value = action.SafeReadValue<TValue>();
      return true;
    }

    public static bool SafeTryReadValue<TValue>(this InputActionReference action, out TValue value) where TValue : struct
    {
      if (action == null)
      {
        value = default;
        return false;
      }
      return action.action.SafeTryReadValue<TValue>(out value);
    }

    public static bool SafeHasAnyPerformListeners(this InputAction action)
    {
      if (action is null) return false;
      return PerformCallbacks.ContainsKey(action);
    }

    /// <summary>
    /// A toggle of true adds onPerform and false removes it. The first add for an action stores the
    /// callback and subscribes Action_Performed, and removing the last callback deletes the entry
    /// and unsubscribes. Removing from an action with no entry does nothing.
    /// </summary>
    public static void SafeRegisterPerform(this InputAction action, Action<InputAction> onPerform, bool toggle)
    {
      if (action == null) return;
      var performCallbacks = PerformCallbacks;
      if(performCallbacks.TryGetValue(action, out var performCallback))
      {
        if (toggle)
        {
          // Delegates are immutable, so the combined delegate must be written back to the
          // dictionary.
          performCallback += onPerform;
          performCallbacks[action] = performCallback;
        } 
        else
        {
          performCallback -= onPerform;
          // Delegate removal drops one occurrence, so a callback added twice needs two removals
          // before the entry goes.
          if (performCallback == null)
          {
            performCallbacks.Remove(action);
            action.performed -= Action_Performed;
          }
          else performCallbacks[action] = performCallback;
        }
      }
      else if(toggle)
      {
        performCallback = (Action<InputAction>)Delegate.Combine(null, onPerform);
        performCallbacks.Add(action, performCallback);
        action.performed += Action_Performed;
      }
    }

    public static void SafeRegisterPerform(this InputActionReference action, Action<InputAction> onPerform, bool toggle)
    {
      if (action == null) return;
      action.action.SafeRegisterPerform(onPerform, toggle);
    }

    /// <summary>
    /// A NotImplementedException from ToDisplayString becomes an empty string; other exceptions
    /// pass through.
    /// </summary>
    public static string SafeGetBindingDisplayString(this InputControl control, InputBinding binding, InputBinding.DisplayStringOptions options = default)
    {
      try
      {
				return binding.ToDisplayString(options, control);
			}
      catch (NotImplementedException)
      {
        return string.Empty;
      }
    }

    public static string SafeGetBindingDisplayString(this InputAction action, int inputIndex, InputBinding.DisplayStringOptions options = default)
		{
			if(action is null)
				return string.Empty;
      
      var bindings = action.bindings;
      
      var input = bindings[inputIndex];
      // A composite part is shown through its composite. The nearest composite before it is
      // displayed instead; for example, a part at index 3 under a composite at index 1 shows index
      // 1.
      if(input.isPartOfComposite &&
        bindings.TryGetParentBinding(inputIndex, out _, out var parentIndex))
          return action.SafeGetBindingDisplayString(parentIndex, options);

      try
      {
				return action.GetBindingDisplayString(inputIndex, options);
			}
      catch (NotImplementedException)
      {
				return string.Empty;
			}
    }

    /// <summary>
    /// Scans backwards from the binding before bindingIndex to the nearest composite, which relies
    /// on parts following their composite; index 0 always gives false.
    /// </summary>
    public static bool TryGetParentBinding(this ReadOnlyArray<InputBinding> bindings, int bindingIndex , out InputBinding parentBinding, out int parentIndex)
    {
      for (var i = bindingIndex - 1; i >= 0; i--)
      {
        var binding = bindings[i];
        if (!binding.isComposite) continue;
        parentBinding = binding;
				parentIndex = i;
				return true;
      }
			parentBinding = default;
			parentIndex = -1;
			return false;
		}
  
    /// <summary>
    /// Returns the first non-empty string from the binding of a control the action currently
    /// resolves, and otherwise falls back to the action's combined display string. A
    /// NotImplementedException anywhere gives an empty string.
    /// </summary>
    public static string SafeGetBindingDisplayString(this InputAction action, InputBinding.DisplayStringOptions options = default)
    {
      if (action is null) return string.Empty;

      try
      {
        using var _ = action.SafePoolControls(out var resolved);
        foreach (var control in resolved)
          if (action.TryGetBindingForControl(control, out var _, out var bindingIndex))
          {
            var displayString = action.SafeGetBindingDisplayString(bindingIndex, options);
            if (!displayString.IsNullOrEmpty()) return displayString;
          }

        return action.GetBindingDisplayString(options);
      }
      catch (NotImplementedException)
      {
        return string.Empty;
      }
    }
  }
}
