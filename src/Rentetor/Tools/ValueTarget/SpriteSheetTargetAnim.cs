/*
 * Passes each sprite list to an AnimSprite through SetSpriteSheet, skipping the call when no
 * AnimSprite is assigned. It reports the AnimSprite's SpriteSheet setter path as driven.
 */
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class SpriteSheetTargetAnim : SpriteSheetTarget
	{
		[SerializeField] private AnimSprite _anim;

		protected override void UpdateTarget(List<Sprite> value)
		{
			if(_anim.IsNull())
				return;
			_anim.SetSpriteSheet(value);
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			
			tracked.Add((_anim, RentetorPropertyPaths.GetSetterPropertyPath(nameof(GUI.AnimSprite.SpriteSheet))));
		}
	}
}
