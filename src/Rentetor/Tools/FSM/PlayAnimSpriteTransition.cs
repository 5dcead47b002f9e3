using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.GUI;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class: PlayAnimSpriteTransition
// --------------------------------------------------------------------------
internal class PlayAnimSpriteTransition : ResetableTransitionView
{
    // --------------------------------------------------------------------------
    // Fields
	// ......................................................................................
	[SerializeField] private SpriteSheetTargetGetter _reset;
    [SerializeField] private SpriteSheetTargetGetter _spriteSheet;
    [SerializeField] private SpriteSheetTargetGetter _loopNext;
    [SerializeField] private AnimSprite _target;

	// ------------------------------------------------------------------------------------
	protected override IEnumerator GetRun()
	{
		// Waits for the one-shot sheet to finish before switching to the follow-up sheet.
		yield return _target.Safe()?.Play(_spriteSheet.SafeGetValue());
		// Once the play finishes, the target is left on the loop sheet.
		_target.Safe()?.SetSpriteSheet(_loopNext.SafeGetValue());
	}
	
	// ------------------------------------------------------------------------------------
	protected override void OnReset()
	{
		// Switches the target back to the reset sheet.
		_target.Safe()?.SetSpriteSheet(_reset.SafeGetValue());
	}
}
