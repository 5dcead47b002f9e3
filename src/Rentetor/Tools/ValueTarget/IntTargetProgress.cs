/*
 * Turns the int into its fraction of the way between two getter values and sends that fraction to
 * a FloatTarget. It registers on both bounds, so changing either bound also recomputes the
 * fraction.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class IntTargetProgress : IntTarget
	{
		[SerializeField] private FloatTarget _target;
		[SerializeField] private IntTargetGetter _min;
		[SerializeField] private IntTargetGetter _max;
		
		protected override void AdditionalRegister(bool toggle)
		{
			base.AdditionalRegister(toggle);
			_min.SafeRegister(this, OnTValueChangedCallback, toggle);
			_max.SafeRegister(this, OnTValueChangedCallback, toggle);
		}

		protected override void UpdateTarget(int value)
		{
			int min = _min.SafeGetValue();
			// Here max holds the width of the range. With min 10, max 30 and value 15, the result
			// is (15-10)/20 = 0.25. No clamping is done, so value 40 gives 1.5.
			int max = _max.SafeGetValue() - min;
			
			// An empty or inverted range sends 0 and avoids dividing by zero.
			if (max <= 0)
			{
				_target.SafeSetValue(0);
				return;
			}

			float result = (float)(value - min) / max;
			_target.SafeSetValue(result);
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			
			tracked.Add(ValueTargetPropertyPaths.GetDrivenPropertySetValue(_target));
		}
	}
}
