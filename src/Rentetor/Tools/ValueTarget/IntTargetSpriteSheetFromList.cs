using System.Collections.Generic;
using UnityEngine;
using Values;

namespace Rentetor.Tools.ValueTarget
{
	/// <summary>
	/// Picks a sprite sheet from a list by index.
	/// </summary>
	internal class IntTargetSpriteSheetFromList : IntTargetItemValueRefFromList<List<Sprite>, SpriteListValueRef, SpriteSheetTarget>
	{
	}
}
