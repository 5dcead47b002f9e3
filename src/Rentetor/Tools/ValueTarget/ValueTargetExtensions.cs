/*
 * Helpers for ValueTarget components that tolerate null: guarded setters and getters, Lerp
 * iterators for float and Color advanced once per step, and SafeRegister, which keeps one
 * remembered getter subscribed and swaps it when the getter changes.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Object = UnityEngine.Object;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    public static class ValueTargetExtensions
    {
        public static void SafeSetValueIfChange<T>(this ValueTarget<T>  target, T value)
        {
            // Skipping equal values matters for three-parameter ValueTarget subclasses, whose
            // SetValue also drops the shared-value subscription.
            if (target.IsNotNull() == false || value.SafeEquals(target.GetValue())) { return; }
            target.SetValue(value);
        }

        public static void SafeSetValue<T>(this ValueTarget<T> target,            T          value)
        {
            // Unity's bool conversion is false for null and destroyed targets.
            if (target) { target.SetValue(value); }
        }
        /// <summary>
        /// Unlike the generic SafeSetValue, this also skips a value equal to the current one.
        /// </summary>
        public static void SafeSetValue(this SpriteTarget      target,            Sprite     value)
        {
            if (target.IsNotNull() == false  || value.SafeEquals(target.GetValue())) {return;}
            target.SetValue(value);
        }

        public static T SafeGetValue<T>(this ValueTarget<T> target, T fallback = default) => target ? target.GetValue() : fallback;
        public static void SafeToggle(this ValueTarget<bool> target)
        {
            if (target) { target.SetValue(!target.GetValue()); }
        }

        /// <summary>
        /// As an iterator, nothing runs, not even the null check, until the first MoveNext. With
        /// duration 1 and steps of 0.4, it yields origin, the 0.4 value and the 0.8 value, then
        /// applies 1 (clamped from 1.2) and finally value. A duration of 0 or less yields nothing
        /// and sets value at once.
        /// </summary>
        public static IEnumerator<float> Lerp(this ValueTarget<float> target, float duration, float value,
                                              AnimationCurve curve = null)
        {
            if (target == null) { yield break; }
            float timer   = 0;
            var origin  = target.GetValue();
            var current = origin;
            while (timer < duration)
            {
                yield return current;
                timer += Time.deltaTime;
                var evaluate = curve.SafeEvaluate(Mathf.Clamp01(timer / duration));
                target.SetValue(current = Mathf.Lerp(origin, value, evaluate));
            }
            target.SetValue(value);
        }

        /// <summary>
        /// Evaluates before advancing the timer, so with duration 1 and steps of 0.4 it applies 0,
        /// 0.4 and 0.8 before the final value, one step behind the float version.
        /// </summary>
        public static IEnumerator<Color> Lerp(this ValueTarget<Color> target, float duration, Color value,
                                              AnimationCurve curve = null)
        {
            if (target == null) { yield break; }
            float timer   = 0;
            var   origin  = target.GetValue();
            var   current = origin;
            while (timer < duration)
            {
                yield return current;
                var evaluate = curve.SafeEvaluate(Mathf.Clamp(timer / duration, 0, 1));
                target.SetValue(current = Color.Lerp(origin, value, evaluate));
                timer += Time.deltaTime;
            }
            target.SetValue(value);
        }

        public static void SafeRegister<T>(this ITargetGetter<T> targetGetter, Object listener, System.Action<T> callback, bool toggle)
        {
            if (targetGetter == null) { return; }
            targetGetter.Register(listener, callback, toggle);
        }

        /// <summary>
        /// Keeps registered pointing at the subscribed getter. With the same getter nothing happens
        /// unless toggle is false, which unsubscribes and clears. For example, registered A with
        /// getter B and toggle true leaves only B subscribed. With the class constraint, == is a
        /// plain reference comparison.
        /// </summary>
        public static void SafeRegister<T, TRegister>(this TRegister getter, ref TRegister registered, Object listener, System.Action<T> callback, bool toggle) where TRegister : class, ITargetGetter<T>
        {
            if (getter == registered)
            {
                if (toggle == false)
                {
                    registered.SafeRegister(listener, callback, false);
                    registered = null;
                }
                return;
            }
            registered.SafeRegister(listener, callback, false);
            if(toggle == false || getter == null)
            {
                registered = null;
                return;
            }

            registered = getter;
            getter.Register(listener, callback, true);
        }
    }
}
