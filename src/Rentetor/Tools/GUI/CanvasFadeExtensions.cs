/*
 * Null-tolerant shortcuts for CanvasFade calls, plus coroutines that start a fade and wait until
 * it settles. The coroutines can be chained with yield return in other coroutines.
 */
using System.Collections;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public static class CanvasFadeExtensions
    {
        public static void SafeFade(this CanvasFade canvasFade, bool toggle)
        {
            canvasFade.Safe()?.Fade(toggle);
        }

        public static void SafeFadeImmediate(this CanvasFade canvasFade, bool toggle)
        {
            canvasFade.Safe()?.FadeImmediate(toggle);
        }

        public static void SafeFadeSetInteractionImmediate(this CanvasFade canvasFade, bool toggle)
        {
            canvasFade.Safe()?.FadeSetInteractionImmediate(toggle);
        }

        public static void SafeSetInteractale(this CanvasFade canvasFade, bool toggle)
        {
            canvasFade.Safe()?.SetInteractable(toggle);
        }

        public static IEnumerator FadeInAndOut(this CanvasFade canvasFade)
        {
            yield return canvasFade.FadeRoutine(true);
            yield return canvasFade.FadeRoutine(false);
        }

        public static IEnumerator FadeInAndOut(this CanvasFade canvasFade, float visibilityDuration)
        {
            yield return canvasFade.FadeRoutine(true);
            // The panel waits visibilityDuration seconds at full visibility before the fade-out
            // starts.
            yield return new RentetorWaitForSeconds(visibilityDuration);
            yield return canvasFade.FadeRoutine(false);
        }

        public static IEnumerator FadeRoutine(this CanvasFade canvasFade, bool fadeIn)
        {
            // A missing fade ends the routine at once without waiting.
            if (canvasFade.IsNull()) yield break;

            canvasFade.Fade(fadeIn);

            // CanvasFade stays enabled only while progression moves, so this ends when the fade
            // settles. It also ends at once if no change was needed, or when the component is
            // destroyed.
            while (canvasFade.IsNotNull() && canvasFade.isActiveAndEnabled)
                yield return null;
        }
    }
}
