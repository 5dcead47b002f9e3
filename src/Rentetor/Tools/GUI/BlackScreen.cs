/*
 * Exposes one full-screen fade through static calls. The first enabled BlackScreen becomes the
 * instance and releases it when disabled. onLoad reports the screen going dark (true) and clearing
 * (false).
 */
using System.Collections;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    using System;

    public class BlackScreen : MonoBehaviour
    {
        [SerializeField]
        private CanvasFade _fade = null;

        [SerializeField]
        private ColorTarget _color = null;

        public static Action<bool> onLoad = null;

        private static BlackScreen Instance { get; set; } = null;

        private void OnEnable()
        {
            if (Instance.IsNull()) Instance = this;
        }

        private void OnDisable()
        {
            if (Instance == this) Instance = null;
        }

        public static IEnumerator Fade(bool fadeIn)
        {
            // Without an instance this ends at once and onLoad is not raised.
            if (Instance.IsNull()) yield break;

            // onLoad(true) fires before fading in; onLoad(false) fires only after fading out has
            // finished.
            if (fadeIn) onLoad?.Invoke(true);
            yield return Instance._fade.FadeRoutine(fadeIn);
            if (fadeIn == false) onLoad?.Invoke(false);
        }
        
        public static void FadeImmediate(bool fadeIn)
        {
            if (Instance.IsNotNull())
            {
                Instance._fade.SafeFadeImmediate(fadeIn);
            }

            // Raised even when there is no instance.
            onLoad?.Invoke(fadeIn);
        }

        public static void SetColor(Color color)
        {
            if (Instance.IsNotNull())
            {
                Instance._color.SafeSetValueIfChange(color);
            }
        }

        public static bool Active => Instance.IsNotNull() && Instance._fade.IsNotNull() && Instance._fade.Visible;
    }
}
