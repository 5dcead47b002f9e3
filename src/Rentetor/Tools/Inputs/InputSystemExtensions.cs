using Rentetor.Tools.Extensions;
using Values;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    /// <summary>
    /// Every member tolerates a null receiver and falls back to a default (false, null or no-op)
    /// instead of throwing.
    /// </summary>
    public static class InputSystemExtensions
    {
        public static bool SafeTryGetMap(this InputActionValueRef action, out InputActionMap map)
        {
            return action.SafeGetOrDefault().SafeTryGetMap(out map);
        }
        /// <summary>
        /// Set the action internal value via the ref
        /// </summary>
        public static void SafeSetValueRef(this InputActionTarget target, InputActionValueRef action)
        {
            if (target == null)
                return;
            
            target.SetValue(action);
        }
       /// <summary>
       /// Check if the internal action is indeed enabled. Use this instead of checking instance == null.
       /// </summary>
        public static bool SafeIsEnabled(this InputActionValueRef action)
            => action.SafeGetOrDefault().SafeIsEnabled();
        /// <summary>
        /// Set the internal bool of the action
        /// </summary>
        public static void SafeSetEnabled(this InputActionValueRef action, bool toggle)
            => action.SafeGetOrDefault().SafeSetEnable(toggle);
        
        /// <summary>
        /// Check if the map is assigned and the internal bool is set
        /// </summary>
        public static bool SafeIsEnabled(this InputActionMapReference map)
            => map.SafeGetMap().SafeIsEnabled();
        /// <summary>
        /// Check if the map is assigned and the internal bool is set
        /// </summary>
        public static bool SafeIsEnabled(this InputActionMapValue map)
            => map.SafeGetMap().SafeIsEnabled();
        /// <summary>
        /// Set the internal bool only
        /// </summary>
        /// <param name="map"></param>
        /// <param name="toggle"></param>
        public static void SafeSetEnable(this InputActionMapReference map, bool toggle)
            => map.SafeGetMap().SafeSetEnable(toggle);
        /// <summary>
        /// Set the internal bool only
        /// </summary>
        /// <param name="map"></param>
        /// <param name="toggle"></param>
        public static void SafeSetEnable(this InputActionMapValue map, bool toggle)
            => map.SafeGetMap().SafeSetEnable(toggle);
        /// <summary>
        /// Check if the action is triggered. If no action, always false.
        /// </summary>
        public static bool SafeIsTriggerred(this InputActionValueRef action)
            => action.SafeGetOrDefault().SafeIsTriggerred();
        
        /// <summary>
        /// [STABLE]
        /// Check if the action is not null, internally enabled and has at least one valid control in its binding
        /// </summary>
        public static bool SafeIsActiveControlValid(this InputActionValueRef action)
            => action.SafeGetOrDefault().SafeIsActiveControlValid();
        /// <summary>
        /// [UNSTABLE]
        /// Check if the action is not null and has at least one valid control in its binding. <br/>
        /// This will enable the action if disabled and if SelfEnable is true and action has at least one perform listener subscribed.
        /// </summary>
        public static bool SafeHasAnyValidControl(this InputActionValueRef action)
        {
            // Activation runs first so a self-enabling action with listeners counts as enabled
            // before its controls are checked.
            action.SafeInsureSelfActivation();
            
            return action.SafeGetOrDefault().SafeHasAnyValidControl(false);
        }
        /// <summary>
        /// Will enable the action if disabled and if SelfEnable is true and action has at least one perform listener subscribed.
        /// </summary>
        public static void SafeInsureSelfActivation(this InputActionValueRef action)
        {
            // A null ref cannot self-enable, so there is nothing to activate.
            if (action == null)
                return;
            
            //enable / disable
            if (action.SelfEnable && action.SafeHasAnyPerformListeners())
                if (!action.SafeIsEnabled())
                    action.SafeSetEnabled(true);
        }
        /// <summary>
        /// Read value from the action. Return default if action null or invalid type is used ! Use SafeTryReadValue instead.
        /// </summary>
        public static TValue SafeReadValue<TValue>(this InputActionValueRef action) where TValue : struct
            => action.SafeGetOrDefault().SafeReadValue<TValue>();
        
        /// <summary>
        /// Returns false instead of a silent default when the action is null or the value type does
        /// not match, so a real zero can be told apart from a failed read.
        /// </summary>
        public static bool SafeTryReadValue<TValue>(this InputActionValueRef action, out TValue value) where TValue : struct
            => action.SafeGetOrDefault().SafeTryReadValue(out value);
        
        public static bool SafeHasAnyPerformListeners(this InputActionValueRef action)
        {
            var inputAction = action.SafeGetOrDefault();
            if (inputAction == null)
                return false;

            return inputAction.SafeHasAnyPerformListeners();
        }

        /// <summary>
        /// Keeps registered pointing at the action that currently holds onPerform, so a ref that
        /// now resolves to another action moves the listener over instead of leaving it on the old
        /// one.
        /// </summary>
        public static void SafeRegisterPerform(this InputActionValueRef action,
            ref InputAction registered,
            System.Action<InputAction> onPerform,
            bool toggle)
        {
            //not toggling, but registered action
            if (toggle == false)
            {
                //unregister only if registered action exists
                if (registered != null)
                {
                    // Unregisters from the stored action rather than the ref's current one, which
                    // may have changed since registration.
                    registered.SafeRegisterPerform(onPerform, toggle);
                    
                    //only automatically toggle enable / disable it if self enable is true
                    if (action != null && action.SelfEnable)
                    {
                        // Other listeners may still be attached; the action stays enabled only
                        // while any remain.
                        bool hasAny = registered.SafeHasAnyPerformListeners();
                        registered.SafeSetEnable(hasAny);
                    }
                }
                
                // Cleared even when nothing was registered, so a later toggle on always registers
                // afresh.
                registered = null;
                return;
            }
            
            //are we toggling, check if existing
            var inputAction = action.SafeGetOrDefault();
            // Already registered on this same action; registering again would add onPerform a
            // second time.
            if(registered.SafeEquals(inputAction))
                return;
            
            //new action !
            if (registered != null)
            {
                // The ref now resolves to a different action, so the listener is moved off the old
                // one first.
                registered.SafeRegisterPerform(onPerform, false);
                registered = null;
            }
            
            registered = inputAction;
            // Both null: registered stays null while this call only reaches the null-tolerant
            // helpers, so the next toggle on tries again.
            SafeRegisterPerform(action, onPerform, toggle);
        }
        public static void SafeRegisterPerform(this InputActionValueRef action,
            System.Action<InputAction> onPerform, bool toggle)
        {
            action.SafeGetOrDefault().SafeRegisterPerform(onPerform, toggle);

            if (action != null && action.SelfEnable)
            {
                // When toggling on, the new listener is known to exist, so the listener count is
                // not queried.
                bool hasAny = toggle || action.SafeHasAnyPerformListeners();
                action.SafeSetEnabled(hasAny);
            }
        }
        public static bool Contains(this InputActionMapValue value, InputAction action)
        {
            return value.SafeGetMap()?.Contains(action) ?? false;
        }
        public static bool Contains(this InputActionMapReference reference, InputAction action)
        {
            return reference.SafeGetMap()?.Contains(action) ?? false;
        }
        public static InputActionMap SafeGetMap(this InputActionMapReference map)
        {
            if (map == null)
                return null;
            
            return map.Map;
        }
        public static InputActionMap SafeGetMap(this InputActionMapValue map)
        {
            if (map == null)
                return null;

            return map.SafeGetValue().SafeGetMap();
        }
        /// <summary>
        /// Null covers both an unassigned value and a value with no scheme behind it.
        /// </summary>
        public static InputControlScheme? SafeGetScheme(this InputControlSchemeValue scheme)
        {
            if (scheme == null)
                return null;
            
            var schemeRef = scheme.GetValue;
            if (schemeRef == null)
                return null;
            
            return schemeRef.ControlScheme;
        }
        
        public static InputControlScheme? SafeGetScheme(this InputControlSchemeReference scheme)
        {
            if (scheme == null)
                return null;
            
            var schemeRef = scheme.SafeGetObject();
            if (schemeRef == null)
                return null;
            
            return schemeRef.ControlScheme;
        }
    }
}
