/*
 * Helpers that tolerate missing value assets and references. The set-style helpers skip a missing
 * asset, and SafeSetIfValueChanged avoids a notification when the value is unchanged. The
 * RegisterValue pair lets a toggle either claim or release a single reference slot, or add or
 * remove an entry in a list asset.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.References;
using UnityEngine;

namespace Values
{
    public static class ValueExtensions
    {
        public static void SafeSet<T>(this Value<T> valueAsset, T value)
        {
            if (valueAsset != null)
                valueAsset.Set(value);
        }

        public static void SafeSetIfValueChanged<T>(this Value<T> valueAsset, T value)
        {
            if (valueAsset == null)
                return;

            // Compares with SafeEquals against the current value, so Set and its notification
            // happen only on a real change.
            if (valueAsset.GetValue.SafeEquals(value))
                return;

            valueAsset.Set(value);
        }

        public static void SafeSynchronize<T>(this ListValue<T> valueAsset, List<T> value)
        {
            if (valueAsset.IsNull())
                return;

            List<T> list = valueAsset.GetValue;
            // Returns early when the contents already match in order. Otherwise the list is
            // synchronized in place and passed back to Set, which notifies listeners even though
            // it is the same list instance.
            if (list.IdenticalInOrder(value))
                return;

            list.Synchronize(value);

            valueAsset.Set(list);
        }

        public static bool SafeContains<T>(this ListValue<T> valueAsset, T value)
        {
            if (valueAsset.IsNull())
                return false;

            return valueAsset.Contains(value);
        }

        public static T SafeGetValue<T>(this Value<T> value)
        {
            if (value != null)
                return value.GetValue;

            return default;
        }

        public static void RegisterValue<T, TReference>(this TReference reference, T obj, bool toggle) where TReference : IReference<T>
        {
            if (reference == null)
                return;

            if (toggle)
            {
                reference.Value = obj;
                return;
            }

            // Releasing clears the slot only if it still holds obj, so turning one object off
            // never clears another object's claim. For example, if the slot holds A,
            // RegisterValue(B, false) leaves A in place.
            if (reference.Value.SafeEquals(obj))
                reference.Value = default;
        }

        public static void RegisterValue<T>(this ListValue<T> list, T obj, bool toggle)
        {
            if (list == null)
                return;
            
            if (!toggle)
            {
                // Remove notifies only when obj was present.
                list.Remove(obj);
                return;
            }

            // Duplicates are skipped, so switching the same object on twice adds it once.
            if (list.Contains(obj))
                return;

            list.Add(obj);
        }
    }
}
