/*
 * Writes each received sprite list into a SpriteListValue through SafeSet.
 */
using Values;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class SpriteSheetTargetValue : SpriteSheetTarget
	{
		[SerializeField] private SpriteListValue _target;
		
		protected override void UpdateTarget(System.Collections.Generic.List<Sprite> value)
		{
			_target.SafeSet(value);
		}
	}
}
