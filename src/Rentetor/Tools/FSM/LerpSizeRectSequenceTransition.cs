/*
 * Runs a list of sizeDelta animations on a RectTransform in order. Each step's delay decides how
 * it overlaps the next. A delay of zero waits for the lerp to finish. A positive delay starts the
 * lerp in the background and waits only that delay. A negative delay starts it in the background
 * and waits duration minus delay, which is longer than the lerp itself. A missing rect ends the
 * run at once.
 */
using Rentetor.Helpers.Coroutines;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Values;

namespace Rentetor.Tools.FSM
{
    class LerpSizeRectSequenceTransition : TransitionView
    {
        [SerializeField] private RectTransformValueRef _rect;
        [SerializeField] private List<SAnim> _sequence;

        protected override IEnumerator GetRun()
        {
            RectTransform rect = _rect.SafeGetOrDefault();

            if (rect.IsNull())
                yield break;

            foreach (var anim in _sequence)
            {
                float duration = anim.duration;
                float delay = anim.delay;

                if (Mathf.Approximately(delay, 0f))
                {
                    yield return rect.LerpSizeDelta(duration, anim.size, anim.curve);
                    continue;
                }

                if (delay < 0)
                {
                    rect.LerpSizeDelta(duration, anim.size, anim.curve).StartCoroutine();

                    // Example: duration 1 and delay -0.5 wait 1.5 s, so the next step begins 0.5 s
                    // after this lerp ends.
                    if (duration > delay)
                        yield return new RentetorWaitForSeconds(duration - delay);

                    continue;
                }
                
                rect.LerpSizeDelta(duration, anim.size, anim.curve).StartCoroutine();
                // Example: duration 2 and delay 0.5 start the next step 0.5 s in, while this lerp
                // runs 1.5 s more alongside it.
                yield return new RentetorWaitForSeconds(delay);
            }
        }

        [System.Serializable]
        struct SAnim
        {
            [SerializeField] public FloatValueRef duration;
            [SerializeField] public CurveValueRef curve;
            [SerializeField] public Vector2ValueRef size;
            [SerializeField] public FloatValueRef delay;
        }
    }
}
