/*
 * Helpers for value references that either hold a fixed value or point to a shared asset,
 * tolerating null references. They read values with a fallback, copy where one reference takes its
 * value from into another, and keep listener registrations matched to whatever a reference
 * currently points to. The ListenValueRef and RegisterValue methods take the caller's record of
 * what is registered by ref. Each call compares the current target with that record, detaches from
 * the old target, attaches to the new one and updates the record, while toggle false tears
 * everything down. The richer overloads sync the shared asset first and the fixed value second.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.References;
using UnityEngine;

namespace Values
{
    public static class ValueReferenceExtensions
    {
        /// <summary>
        /// Falls back to defaultValue when the reference is null or yields an object that fails the
        /// IsNotNull check.
        /// </summary>
        public static T SafeGetNotNullOrDefault<T>(this ValueReference<T> valueRef, T defaultValue) where T : UnityEngine.Object
    => valueRef.SafeGetOrDefault() is var value && value.IsNotNull()
        ? value
        : defaultValue;
        /// <summary>
        /// A null reference gives defaultValue; otherwise the reference's GetValue is returned,
        /// even when that value is null.
        /// </summary>
        public static T SafeGetOrDefault<T>(this ValueReference<T> valueRef, T defaultValue)
    => valueRef is null ? defaultValue : valueRef.GetValue;
        public static T SafeGetOrDefault<T>(this ValueReference<T> valueRef)
            => SafeGetOrDefault(valueRef, default);
        /// <summary>
        /// Copies where valueRef gets its value from: a shared asset is linked as shared, and in
        /// every other case target's fixed value is set to valueRef's current value, or to default
        /// when valueRef is null. Returns target for chaining.
        /// </summary>
        public static TValueRef SafeSetValueRef<TFixedValue, TSharedValue, TValueRef>(this TValueRef target, SerializedValueReference<TFixedValue, TSharedValue> valueRef)
            where TSharedValue : UnityEngine.Object
            where TValueRef : SerializedValueReference<TFixedValue, TSharedValue>
        {
            if (target is null)
            {
                return target;
            }
            if (valueRef is not null && valueRef.TryGetSharedValue(out TSharedValue sharedValue))
            {
                target.SetShared(sharedValue);
            }
            else
            {
                target.SetFixed(valueRef.SafeGetOrDefault());
            }
            return target;
        }
        /// <summary>
        /// Returns true only when the registered shared asset changed.
        /// </summary>
        public static bool ListenValueRef<TFixedValue, TSharedValue>(this SerializedValueReference<TFixedValue, TSharedValue> valueRef, UnityEngine.Object listener, Action onSharedValueChange, ref TSharedValue registerSharedValue, bool toggle)
            where TSharedValue : UnityEngine.Object, IReference<TFixedValue>
        {
            // Turning off, a null reference, or a reference without a shared asset all detach from
            // the recorded asset.
            if (!toggle || valueRef is null || !valueRef.TryGetSharedValue(out TSharedValue sharedValue))
            {
                if (registerSharedValue.IsNull())
                {
                    return false;
                }
                registerSharedValue.Listen(listener, onSharedValueChange, false);
                registerSharedValue = default;
                return true;
            }
            // Already listening to this asset, so nothing changes.
            if (registerSharedValue == sharedValue)
            {
                return false;
            }
            // Detaches from the previous asset before attaching to the new one and recording it.
            registerSharedValue.Listen(listener, onSharedValueChange, false);
            (registerSharedValue = sharedValue).Listen(listener, onSharedValueChange, true);
            return true;
        }
        /// <summary>
        /// Syncs the shared asset first and ignores that result, then moves onFixedValueChange to
        /// the current fixed value. Returns false only when the fixed value equals the one already
        /// registered.
        /// </summary>
        public static bool ListenValueRef<TFixedValue, TDelegate, TSharedValue>(this SerializedValueReference<TFixedValue, TSharedValue> valueRef, UnityEngine.Object listener, TDelegate onFixedValueChange, Action onSharedValueChange, ref TFixedValue registeredFixedValue, ref TSharedValue registerSharedValue, bool toggle)
            where TFixedValue : IUpdateableObject<TDelegate>
            where TDelegate : Delegate
            where TSharedValue : UnityEngine.Object, IReference<TFixedValue>
        {
            valueRef.ListenValueRef(listener, onSharedValueChange, ref registerSharedValue, toggle);
            TFixedValue fixedValue = valueRef.SafeGetOrDefault();
            if (!toggle || fixedValue is null)
            {
                if (registeredFixedValue is null)
                {
                    return true;
                }
                registeredFixedValue.RegisterUpdateCallback(listener, onFixedValueChange, false);
                registeredFixedValue = default;
                return true;
            }
            // An equal fixed value keeps its existing callback.
            if (fixedValue.SafeEquals(registeredFixedValue))
            {
                return false;
            }
            registeredFixedValue?.RegisterUpdateCallback(listener, onFixedValueChange, false);
            (registeredFixedValue = fixedValue).RegisterUpdateCallback(listener, onFixedValueChange, true);
            return true;
        }
        /// <summary>
        /// For list references, registering each item is left to the list's Listen helper, using
        /// the recorded list.
        /// </summary>
        public static void ListenValueRef<TFixedValue, TDelegate, TSharedListValue>(this SerializedValueReference<List<TFixedValue>, TSharedListValue> valueRef, UnityEngine.Object listener, TDelegate onFixedValueChange, Action onSharedValueChange, ref List<TFixedValue> registeredFixedValue, ref TSharedListValue registerSharedValue, bool toggle)
            where TFixedValue : IUpdateableObject<TDelegate>
            where TDelegate : Delegate
            where TSharedListValue : UnityEngine.Object, IReference<List<TFixedValue>>
        {
            valueRef.ListenValueRef(listener, onSharedValueChange, ref registerSharedValue, toggle);
            valueRef.SafeGetOrDefault().Listen(ref registeredFixedValue, listener, onFixedValueChange, toggle);
        }
        /// <summary>
        /// For values implementing IRegistrer, the register object is passed to SafeRegister along
        /// with the recorded value.
        /// </summary>
        public static void ListenValueRef<TFixedValue, TSharedValue, Q>(this SerializedValueReference<TFixedValue, TSharedValue> valueRef, UnityEngine.Object listener, Action onSharedValueChange, ref TFixedValue registeredFixedValue, ref TSharedValue registerSharedValue, bool toggle, Q register)
            where TFixedValue : IRegistrer<Q>
            where TSharedValue : UnityEngine.Object, IReference<TFixedValue>
        {
            valueRef.ListenValueRef(listener, onSharedValueChange, ref registerSharedValue, toggle);
            valueRef.SafeGetOrDefault().SafeRegister(register, toggle, ref registeredFixedValue);
        }
        /// <summary>
        /// Tracks one reference: the caller's value is registered into it and onReferenceChange
        /// listens to it.
        /// </summary>
        public static void RegisterValue<TReference, T>(this TReference reference, T value, UnityEngine.Object listener, Action onReferenceChange, ref TReference registerReference, bool toggle)
            where TReference : IReference<T>
        {
            // Teardown removes the listener and the value from the recorded reference and clears
            // the record.
            if (!toggle || reference is null)
            {
                registerReference.Listen(listener, onReferenceChange, false);
                registerReference.RegisterValue(value, false);
                registerReference = default;
                return;
            }
            if (registerReference.SafeEquals(reference))
            {
                // For the same reference, the value is registered again only when the reference
                // holds none.
                if (registerReference is null || registerReference.HasValue)
                {
                    return;
                }
                registerReference.RegisterValue(value, true);
                return;
            }
            // Switching detaches the listener and value from the old reference, then registers the
            // value in the new reference before listening to it.
            registerReference.Listen(listener, onReferenceChange, false);
            registerReference.RegisterValue(value, false);
            (registerReference = reference).RegisterValue(value, true);
            registerReference.Listen(listener, onReferenceChange, true);
        }
        /// <summary>
        /// Appends the current value of each reference without clearing the list first; the is
        /// pattern skips null results.
        /// </summary>
        public static void FillValues<TFixedValue, TSharedValue>(this IEnumerable<SerializedValueReference<TFixedValue, TSharedValue>> valueRefs, IList<TFixedValue> fixedValues) where TSharedValue : UnityEngine.Object, IReference<TFixedValue>
        {
            if (valueRefs is null)
            {
                return;
            }
            foreach (SerializedValueReference<TFixedValue, TSharedValue> valueRef in valueRefs)
            {
                if (valueRef.SafeGetOrDefault() is TFixedValue value)
                {
                    fixedValues.Add(value);
                }
            }
        }
        /// <summary>
        /// Appends the shared asset of each reference that has one; fixed-value references are
        /// skipped.
        /// </summary>
        public static void FillReferences<TFixedValue, TSharedValue>(this IEnumerable<SerializedValueReference<TFixedValue, TSharedValue>> valueRefs, IList<TSharedValue> references) where TSharedValue : UnityEngine.Object, IReference<TFixedValue>
        {
            if (valueRefs is null)
            {
                return;
            }
            foreach (SerializedValueReference<TFixedValue, TSharedValue> valueRef in valueRefs)
            {
                if (valueRef.TryGetSharedValue(out TSharedValue sharedValue))
                {
                    references.Add(sharedValue);
                }
            }
        }
    }
}
