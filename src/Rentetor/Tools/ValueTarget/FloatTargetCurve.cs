/*
 * Evaluates the curve at the value held in _valueRef (read through SafeGetOrDefault, not taken
 * from the method argument) and passes the result to a nested float target, whose _valueRef is
 * marked as driven.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Values;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetCurve : FloatTarget{
		[SerializeField] private CurveValueRef _curve;
		[SerializeField] private FloatTarget _target;

		protected override void UpdateTarget(float value){
			_target.SafeSetValue(_curve.Evaluate(_valueRef.SafeGetOrDefault()));
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_target, nameof(_valueRef)));
		}
	}
}
