/*
 * Plays a sprite sheet one sprite per tick. The sheet is read into a pooled list and also
 * published to a sheet target. Each pass writes the sprite whose index is the number of ticks
 * since the start. The run ends by writing the last sprite. Reset writes the reset sprite and
 * clears the sheet target.
 */
using Rentetor.Tools.ValueTarget;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Rentetor.Tools.FSM
{
    class PlayAnimationSpriteSheetTransition : ResetableTransitionView
    {
        [SerializeField] private Sprite _reset;
        [SerializeField] private SpriteSheetTargetGetter _spriteSheet;
        [SerializeField] private SpriteTarget _target;
        [SerializeField] private SpriteSheetTarget _spriteSheetTarget;
        
        protected override IEnumerator GetRun()
        {
            using (_spriteSheet.SafeGetValue().Pool(out var sprites))
            {
                int frameCount = sprites.Count;
                int startFrame = Tick.CurrentFrame;
                // The run covers one tick per sprite; for example, four sprites starting at tick
                // 10 end before tick 14.
                int endFrame = startFrame + frameCount;

                _spriteSheetTarget.SafeSetValue(_spriteSheet.SafeGetValue());

                // The loop variable is re-read from Tick.CurrentFrame each pass, so if ticks
                // advance faster than this coroutine resumes, sprites are skipped instead of
                // delaying the run.
                for (int _ = startFrame; _ < endFrame; _ = Tick.CurrentFrame)
                {
                    _target.SafeSetValue(sprites.SafeGet(_ - startFrame));

                    yield return Tick.WaitForFrames(1);
                }

                // Ensures the sheet always stops on its last sprite, even if that index was
                // skipped.
                _target.SafeSetValue(sprites.SafeGet(frameCount - 1));
            }
        }

        protected override void OnReset()
        {
            _target.SafeSetValue(_reset);
            _spriteSheetTarget.SafeSetValue(null);
        }
    }
}
