/*
 * Forwards each int to a FloatTarget as a float and reports that target's "_valueRef" as a driven
 * property.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class IntTargetFloat : IntTarget
	{
		[SerializeField] private FloatTarget _target;

		protected override void UpdateTarget(int value)
		{
			_target.SafeSetValue(value);
		}
		
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			
			tracked.Add((_target, "_valueRef"));
		}
	}
}
