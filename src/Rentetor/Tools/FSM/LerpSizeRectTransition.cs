/*
 * Lerps a RectTransform's sizeDelta to a target size over a configurable duration, 2 seconds by
 * default, with no curve passed. The run ends when the lerp does. A missing rect ends it at once.
 */
using Rentetor.Helpers.Coroutines;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using Values;

namespace Rentetor.Tools.FSM
{
    class LerpSizeRectTransition : TransitionView
    {
        [SerializeField] private RectTransformValueRef _rect;
        [SerializeField] private Vector2ValueRef _targetSize;
        [SerializeField] private FloatValueRef _lerpDuration = new(2f);

        protected override IEnumerator GetRun()
        {
            RectTransform rect = _rect.SafeGetOrDefault();

            if (rect.IsNull())
                yield break;

            yield return rect.LerpSizeDelta(_lerpDuration, _targetSize, null);
        }
    }
}
