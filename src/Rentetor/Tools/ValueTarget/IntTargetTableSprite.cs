/*
 * Looks up a sprite for the int in an IntSpriteTable and sends it to a SpriteTarget. A missing
 * table or key sends null rather than keeping the last sprite.
 */
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class IntTargetTableSprite : IntTarget
	{
		[SerializeField] private IntSpriteTable _table;
		[SerializeField] private SpriteTarget _target;
		protected override void UpdateTarget(int value)
		{
			if (_table.IsNotNull() && _table.TryGetValue(value, out Sprite result))
				_target.SafeSetValue(result);
			else
				_target.SafeSetValue(null as Sprite);
		}
		
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			
			tracked.Add((_target, "_valueRef"));
		}
	}
}
