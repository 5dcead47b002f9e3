using UnityEngine;

namespace System
{
    public static class AnimationCurveExtensions
    {
        /// <summary>
        /// Get duration of the custom animation.
        /// If the curve contains no keys, returns 0.
        /// </summary>
        /// <returns>The duration of the animation, based on the last key's time.</returns>
        public static float GetDuration(this AnimationCurve curve)
        {
            // A null curve counts as zero keys, so the duration is 0.
            var count = curve?.length ?? 0;
            if (count <= 0)
                return 0;

            // Keys are kept sorted by time, so the last key gives the end time, e.g. keys at 0 and
            // 1.5 give 1.5.
            return curve[count - 1].time;
        }

        /// <summary>
        /// Evaluate a curve and gracefully handle null curves.
        /// </summary>
        /// <returns>
        /// The value of the curve at time <paramref name="time"/>. 
        /// If the curve is null or empty, <paramref name="time"/> is returned.
        /// </returns>
        public static float SafeEvaluate(this AnimationCurve curve, float time)
        {
            // Falling back to time makes a missing curve act as a linear identity mapping.
            if (curve == null || curve.length == 0)
                return time;

            return curve.Evaluate(time);
        }
    }
}
