using System.Collections.Generic;
using UnityEngine;
using Rentetor.Tools.Values;

namespace Rentetor.Tools.ValueTarget
{
	/// <summary>
	/// Picks a sprite sheet from a list by index.
	/// </summary>
	internal class IntTargetSpriteSheetFromList : IntTargetItemValueRefFromList<List<Sprite>, SpriteListValueRef, SpriteSheetTarget>
	{
	}
}
