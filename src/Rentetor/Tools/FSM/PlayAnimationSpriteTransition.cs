using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
internal class PlayAnimationSpriteTransition : ResetableTransitionView
{
    // --------------------------------------------------------------------------
    // Fields
	// ......................................................................................
	[SerializeField] private Sprite _reset;
    [SerializeField] private Sprite[] _spriteSheet;
    [SerializeField] private SpriteTarget _target;
    private bool _editorPlay;
    private int _editorIndex = -1;

	// ------------------------------------------------------------------------------------
	protected override IEnumerator GetRun()
    {
        // One sprite per elapsed tick frame, indexed from the frame the run started on.
        var frameCount = _spriteSheet.Length;
        int start = Tick.CurrentFrame;
        int end = start + frameCount;

        // The loop index is re-read from the tick clock each pass, so skipped frames skip sprites
        // instead of delaying the end.
        for (int i = start; i < end; i = Tick.CurrentFrame)
        {
            _target.SafeSetValue(_spriteSheet.SafeGet(i - start));
            yield return Tick.WaitForFrames(1);
        }

        // Ends on the last sprite even if the final frames were skipped; on an empty sheet this
        // asks for index -1.
        _target.SafeSetValue(_spriteSheet.SafeGet(frameCount - 1));
    }
    
    /// <summary>
    /// Puts the target back on the reset sprite.
    /// </summary>
    protected override void OnReset()
    {
        _target.SafeSetValue(_reset);
    }

    private void EditorTick()
    {
        // With nothing to show, the preview goes back to the reset sprite and restarts from the
        // first frame.
        if (ArrayExtensions.IsNullOrEmpty(_spriteSheet))
        {
            EditorReset();
            return;
        }
        
        //? wrap next sprite index , count
        _editorIndex = (_editorIndex + 1).PositiveModulo(_spriteSheet.Count());

        _target.SafeSetValue(_spriteSheet[_editorIndex]);
    }

    private void EditorPlay()
    {
        if (!_editorPlay)
        {
            return;
        }

        // Steps only on repaint events, so one preview frame advances per redraw.
        if (Event.current.type != EventType.Repaint)
        {
            return;
        }

        EditorTick();
    }

    private void EditorReset()
    {
        _target.SafeSetValue(_reset);
        // -1 makes the next tick start at sprite 0.
        _editorIndex = -1;
    }
}
