/*
 * Fans each sprite list out to every SpriteSheetTarget in a list and reports each one's
 * "_valueRef" as driven. A null or empty list makes both methods return at once.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class SpriteSheetTargetList : SpriteSheetTarget
	{
		[SerializeField] private List<SpriteSheetTarget> _targets;
		
		protected override void UpdateTarget(List<Sprite> value)
		{
			if(_targets.IsNullOrEmpty())
				return;
			
			// Every target receives the same list instance.
			foreach (SpriteSheetTarget target in _targets) 
				target.SafeSetValue(value);
		}
		
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			if(_targets.IsNullOrEmpty())
				return;
			
			foreach (SpriteSheetTarget target in _targets) 
				tracked.Add((target, "_valueRef"));
		}
	}
}
