using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Values;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
internal class SetAnimationSpriteSheetTransition : ResetableTransitionView
{
    // --------------------------------------------------------------------------
    // Fields
	// ......................................................................................
	[SerializeField] private SpriteListValueRef _spriteSheet;
	[SerializeField] private SpriteSheetTarget _target;

	// ------------------------------------------------------------------------------------
	protected override IEnumerator GetRun()
	{
        // The value reference is cast to a sprite list before being handed to the target.
        _target.SafeSetValue((List<Sprite>)_spriteSheet);

		return CoroutineHelper.Null;
	}
	
	// ------------------------------------------------------------------------------------
	protected override void OnReset()
    {
		// Reset clears the target's sprite sheet.
		_target.SafeSetValue(null);
	}
}
