/*
 * Splits a sprite into three flags sent to BoolTargets. The flags say whether the sprite is null,
 * whether it has a non-zero border, or whether it has no border, and exactly one of the three is
 * true.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class SpriteTargetBorder : SpriteTarget
	{
		[SerializeField] private BoolTarget _isNull;
		[SerializeField] private BoolTarget _hasBorder;
		[SerializeField] private BoolTarget _hasNoBorder;

		protected override void UpdateTarget(Sprite value)
		{
			bool notNull = value.IsNotNull();
			Vector4 border = notNull ? value.border : default;
			// A border of (0,0,0,0) counts as no border. A null sprite also yields a zero border,
			// but both border flags are then forced false.
			bool noBorder = border.Equals(Vector4.zero);
			
			_isNull.SafeSetValue(!notNull);
			_hasBorder.SafeSetValue(notNull && !noBorder);
			_hasNoBorder.SafeSetValue(notNull && noBorder);
		}
		
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			
			tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValue(_isNull));
			tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValue(_hasBorder));
			tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValue(_hasNoBorder));
		}
	}
}
