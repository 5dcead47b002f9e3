/*
 * Writes each incoming color into a ColorValue and reports no driven properties of its own.
 */
using Values;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class ColorTargetValue : ColorTarget {
		[SerializeField] private Values.ColorValue _target;

		protected override void UpdateTarget(Color value){
			_target.SafeSet(value);
		}
	}
}
