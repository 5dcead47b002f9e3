/*
 * Fills a reused list with the sprite sheet that the table holds for the int and sends that list
 * to a SpriteSheetTarget.
 */
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class IntTargetTableSpriteSheet : IntTarget
	{
		[SerializeField] private IntSpriteSheetTable _table;
		[SerializeField] private SpriteSheetTarget _target;

		private List<Sprite> _spriteSheet;
		/// <summary>
		/// The same list instance is handed to the target on every update, and only its contents
		/// are replaced.
		/// </summary>
		private List<Sprite> SpriteSheet => _spriteSheet ??= new List<Sprite>();
		
		protected override void UpdateTarget(int value)
		{
			var list = SpriteSheet;
			list.Clear();
			
			// A missing table or a failed fill sends null instead of the cleared list.
			if (_table.IsNull() || !_table.TryFill(value, list))
			{
				_target.SafeSetValue(null as List<Sprite>);
				return;
			}
			
			_target.SafeSetValue(list);
		}
		
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			
			tracked.Add((_target, "_valueRef"));
		}
	}
}
