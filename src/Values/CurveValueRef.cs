/*
 * Serializable curve field that holds either a fixed AnimationCurve or a link to a shared
 * CurveValue asset.
 */
using System;
using UnityEngine;

namespace Values
{
    [Serializable]
    public class CurveValueRef : ValueReference<AnimationCurve, CurveValue>
    {
        public CurveValueRef(AnimationCurve value) : base(value)
        {
        }

        public float Evaluate(float t) => GetValue.Evaluate(t);

        public static implicit operator AnimationCurve(CurveValueRef curveRef)
        {
            // A null reference converts to a null curve instead of throwing.
            if (curveRef == null)
                return null;

            return curveRef.GetValue;
        }
    }
}
