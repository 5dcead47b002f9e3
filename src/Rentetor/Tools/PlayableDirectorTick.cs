/*
 * Drives a PlayableDirector from the fixed Tick instead of from frame time. Enabling subscribes
 * OnTick to Tick and switches the director to manual updates. Each tick, while it is playing, its
 * time is advanced by Tick.FrameDuration and it is evaluated. Disabling unsubscribes.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Rentetor.Tools
{
    /// <summary>
    ///     Advances a <see cref="PlayableDirector"/> on each game tick
    /// </summary>
    internal class PlayableDirectorTick : MonoBehaviour
    {
        [SerializeField] private PlayableDirector _director;

        private Action _onTickCallback;

        /// <summary>
        /// One cached delegate is used for both subscribing and unsubscribing, so Tick removes the
        /// same instance it added.
        /// </summary>
        private Action OnTickCallback => _onTickCallback ??= OnTick;

        private void OnEnable()
        {
            Register(true);
        }

        private void OnDisable()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            Tick.Register(OnTickCallback, toggle);
            if (toggle)
            {
                // Manual mode stops the director from advancing on its own, which leaves the tick
                // as the only thing moving its time.
                _director.timeUpdateMode = DirectorUpdateMode.Manual;
            }
        }

        private void OnTick()
        {
            // Paused or stopped directors keep their time; only a director in the Playing state
            // advances.
            if (_director.state != PlayState.Playing) return;

            var frameDuration = Tick.FrameDuration;
            _director.time += frameDuration;
            _director.Evaluate();
        }
    }
}
