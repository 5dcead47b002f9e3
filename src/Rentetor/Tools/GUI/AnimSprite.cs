/*
 * Plays a sprite list frame by frame on the shared Tick and writes each frame to a SpriteTarget.
 * _currentFrame counts ticks: values inside the list pick a sprite, values past the end either
 * wrap or start a random pause, and negative values count the pause down while the delay sprite
 * shows. The animation only advances while registered. OnEnable and StartPlayOnce register it, and
 * PlayOnce unregisters it at the last frame so it stops there. Play and PlayThenLoop are
 * coroutines that swap in another sheet for one run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using Values;

namespace Rentetor.Tools.GUI
{
    [ExecuteAlways]
    public class AnimSprite : MonoBehaviour, IPropertyDriverObject
    {
        [SerializeField]
        private List<Sprite> _spriteSheet = null;

        [SerializeField]
        private IntRangeValueRef _delayRange = new IntRangeValueRef(new IntRange { min = 0, max = 0 });

        [SerializeField]
        private SpriteTarget _target = null;

        [SerializeField]
        private SpriteSheetTarget _spriteSheetTarget = null;

        [SerializeField]
        private bool _useTickFrameCount = false;

        [SerializeField]
        private bool _delay = true;

        [SerializeField]
        private Sprite _delaySprite = null;

        [SerializeField]
        private bool _randomizeFirstFrame = false;

        [SerializeField]
        private bool _playOnceOnEnable = false;

        [SerializeField]
        private bool _playOnceOnSetSpriteSheet = false;

        private Action _onTick = null;
        private int _currentFrame = 0;

        private Action OnTickAction => _onTick ??= OnTick;
        private WaitForRentetorCoroutine PlayOnceRoutine { get; set; } = null;

        private bool Registered { get; set; } = false;

        private void Awake()
        {
            if (_randomizeFirstFrame)
            {
                // This huge start frame is reduced on the first UpdateFrame. With _delay off, the
                // modulo turns it into a random frame; with _delay on, it starts a random pause
                // instead.
                _currentFrame = UnityEngine.Random.Range(0, int.MaxValue);
            }
        }

        private void OnEnable()
        {
            Register(true);
            if (_playOnceOnEnable)
            {
                StartPlayOnce();
            }
        }

        private void OnDisable()
        {
            Register(false);
            CoroutineHelper.SafeStopIfRunning(PlayOnceRoutine);
        }

        public IEnumerable<Sprite> SpriteSheet => _spriteSheet;

        /// <summary>
        /// Null or empty sprites clear the shown sprite; otherwise the current frame is redrawn
        /// from the new list, and the play-once run restarts when configured.
        /// </summary>
        public void SetSpriteSheet(List<Sprite> sprites)
        {
            _spriteSheet.Synchronize(sprites);
            _spriteSheetTarget.SafeSetValue(sprites);

            if (sprites.IsNullOrEmpty()) _target.SafeSetValue(null);

            UpdateFrame();

            if (_playOnceOnSetSpriteSheet)
            {
                StartPlayOnce();
            }
        }

        public IEnumerator PlayThenLoop(List<Sprite> spriteSheet, List<Sprite> loop)
        {
            // Disabling runs OnDisable, which stops ticking and PlayOnceRoutine, so this loop
            // alone drives the target at one sprite per frame; the earlier enabled state comes
            // back at the end.
            bool wasEnabled = enabled;

            enabled = false;

            _currentFrame = 0;
            yield return Tick.WaitForFrames(1);

            foreach (var sprite in spriteSheet)
            {
                _target.SafeSetValue(sprite);
                yield return Tick.WaitForFrames(1);
            }

            _currentFrame = 0;

            SetSpriteSheet(loop);

            enabled = wasEnabled;
        }

        public IEnumerator Play(List<Sprite> spriteSheet)
        {
            int count = spriteSheet.SafeCount();
            if (count <= 0) yield break;

            // backup is the sheet SetSpriteSheet restores once the run is over.
            using (PoolableExtensions.Pool(_spriteSheet, out var backup))
            {
                SetSpriteSheet(spriteSheet);
                int lastFrame = _currentFrame = 0;
                UpdateFrame();

                // The run ends on the last frame, or when the frame number drops, which means it
                // wrapped or entered a pause. For 3 sprites it waits through frames 0, 1 and 2.
                do
                {
                    lastFrame = _currentFrame;
                    yield return null;

                } while (_currentFrame < count - 1 && lastFrame <= _currentFrame);

                _currentFrame = 0;
                SetSpriteSheet(backup);
            }
        }

        public void ResetAnim()
        {
            _currentFrame = 0;
            UpdateFrame();
        }

        public IEnumerator WaitForAnimEnd()
        {
            if (enabled == false || gameObject.activeSelf == false || _spriteSheet.IsNullOrEmpty()) yield break;

            while (_currentFrame < _spriteSheet.Count - 1)
                yield return Tick.WaitForFrames(1);

            // One extra frame lets the last sprite show before the caller continues.
            yield return Tick.WaitForFrames(1);
        }

        private void Register(bool toggle)
        {
            // Registered records whether OnTick is hooked, so StartPlayOnce can hook it again
            // after PlayOnce has unhooked it.
            Registered = toggle;
            Tick.Register(OnTickAction, toggle);
        }

        private void OnTick()
        {
            ++_currentFrame;
            UpdateFrame();
        }

        private void UpdateFrame()
        {
            if (_spriteSheet.IsNullOrEmpty())
            {
                _target.SafeSetValue(null);
                return;
            }

            // During a pause the delay sprite stays up. The frame is only clamped to -range.max,
            // so a range that has shrunk can't leave a longer pause.
            if (_currentFrame < 0)
            {
                var range = _delayRange.SafeGetOrDefault();
                if (_currentFrame < -range.max) _currentFrame = -range.max;
                return;
            }

            int count = _spriteSheet.Count;
            if (_currentFrame >= count)
            {
                // Example: with 4 sprites and frame 4, no delay wraps to 0. With delay and a
                // random 3, the frame becomes -3, _delaySprite shows, and ticks run through -2 and
                // -1 to 0. A random 0 falls through and shows sprite 0 at once.
                if (_delay)
                {
                    _currentFrame = -_delayRange.SafeGetOrDefault().Random();
                    if (_currentFrame < 0)
                    {
                        _target.SafeSetValue(_delaySprite);
                        return;
                    }
                }
                else
                {
                    _currentFrame = _currentFrame.PositiveModulo(count);
                }
            }

            // With _useTickFrameCount the sprite comes from the global tick count, which keeps
            // such animations in step, while _currentFrame still drives the end and pause logic.
            int index = _useTickFrameCount ? Tick.CurrentFrame.PositiveModulo(count) : _currentFrame;
            _target.SafeSetValue(_spriteSheet[index]);
        }

        private void StartPlayOnce()
        {
            if (isActiveAndEnabled && Registered == false)
            {
                Register(true);
            }

            CoroutineHelper.SafeStopIfRunning(PlayOnceRoutine);
            ResetAnim();
            PlayOnceRoutine = CoroutineHelper.StartCoroutine(PlayOnce());
        }

        /// <summary>
        /// Exits at once when disabled, inactive or empty; otherwise it waits for the last frame,
        /// then stops ticking so that frame stays.
        /// </summary>
        private IEnumerator PlayOnce()
        {
            if (enabled == false || gameObject.activeSelf == false || _spriteSheet.IsNullOrEmpty()) yield break;

            while (_currentFrame < _spriteSheet.Count - 1)
                yield return Tick.WaitForFrames(1);

            Register(false);
        }

        public void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            // Marks the target's _valueRef field as driven by this component.
            tracked.Add((_target, "_valueRef"));
        }
    }
}
