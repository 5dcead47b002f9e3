/*
 * Maps an incoming float to a color by evaluating a gradient reference, forwards that color to a
 * color target, and adds that target's GetDrivenPropertySetSharedValue entry to the driven set.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Values;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetColorGradient : FloatTarget{
		[SerializeField] private ColorGradientValueRef _gradient;
		[SerializeField] private ColorTarget _target;

		private Color Color => GetColor(_valueRef);
		protected override void UpdateTarget(float value){
			var color = GetColor(value);
			_target.SafeSetValue(color);
		}
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add(_target.GetDrivenPropertySetSharedValue());
		}

		private Color GetColor(float value){
			// With no gradient reference the result is Color.clear, which is transparent black.
			return _gradient?.Evaluate(value) ?? Color.clear;
		}
	}
}
