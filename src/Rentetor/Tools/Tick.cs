/*
 * A fixed-step game clock. Update adds frame time to an accumulator, and for every whole frame
 * duration exceeded it subtracts that duration, increments CurrentFrame, records the start time
 * and invokes all registered callbacks. For example, with a duration of 0.02 and a delta of 0.05,
 * two ticks run and 0.01 is carried over. The callbacks, pause flag, frame counter and published
 * duration are static, so they are shared by every Tick instance and reachable without one.
 */
using System;
using System.Collections;
using Values;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    ///     Fixed duration game tick
    /// </summary>
    public class Tick : MonoBehaviour
    {
        /// <summary>
        /// Read on every Update, while the static copy below is only published in Awake.
        /// </summary>
        [SerializeField] private FloatValue _frameDuration;

        private float _timer;

        private static bool _pause;
        private static Action _onTick;
        /// <summary>
        /// Holds the duration from the most recently awakened Tick. FrameDuration reads it through
        /// SafeGetValue, so it works before any Tick exists.
        /// </summary>
        private static FloatValue _frameDurationValue;

        public static float FrameDuration => ValueExtensions.SafeGetValue<float>(_frameDurationValue);

        public static int CurrentFrame { get; private set; }

        public static float CurrentFrameStartTime { get; private set; }

        private void Awake()
        {
            _frameDurationValue = _frameDuration;
        }

        private void Update()
        {
            // While paused, no time accumulates, so there is no burst of catch-up ticks on resume.
            if (_pause) return;

            _timer += Time.deltaTime;
            // The strict comparison means that time exactly equal to one duration waits for the
            // next Update.
            while (_timer > (float)_frameDuration)
            {
                _timer -= (float)_frameDuration;
                CurrentFrame++;
                // Every tick run in the same Update gets the same Time.time as its start time.
                CurrentFrameStartTime = Time.time;
                _onTick?.Invoke();
            }
        }

        public static void Register(Action action, bool toggle)
        {
            // Removing first means that registering the same delegate twice subscribes it only
            // once, and a false toggle just unsubscribes.
            _onTick -= action;
            if (toggle)
            {
                _onTick += action;
            }
        }

        public static IEnumerator WaitForFrames(int frames)
        {
            // Outside play mode the wait ends immediately, since no ticks would arrive.
            if (!Application.isPlaying) yield break;

            var start = CurrentFrame;
            // Yields once per Unity frame until the tick counter has advanced by frames. A count
            // of zero or less ends without yielding.
            while (CurrentFrame < start + frames)
            {
                yield return null;
            }
        }

        public static void Pause(bool toggle)
        {
            _pause = toggle;
        }
    }
}
