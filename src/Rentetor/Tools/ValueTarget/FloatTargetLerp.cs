/*
 * Interpolates between two floats read from getter components, using the incoming float as the
 * factor, and forwards the result to a nested float target. It also subscribes to both getters
 * when the base class calls AdditionalRegister.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Values;
using UnityEngine;
using UnityEngine.Serialization;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetLerp : FloatTarget{
		[SerializeField] private BoolValueRef _clamp = new BoolValueRef(true);
		[SerializeField] private FloatTargetGetter _from;
		[SerializeField] private FloatTargetGetter _to;

		[SerializeField] private FloatTarget _target;

		private FloatTargetGetter _registerFrom, _registerTo;

		protected override void AdditionalRegister(bool toggle){
			base.AdditionalRegister(toggle);
			Register(toggle);
		}

		protected override void UpdateTarget(float lerp){
			var start = _from.SafeGetValue(0);
			var end = _to.SafeGetValue(1);
			// _clamp defaults to true. With start 10 and end 20, lerp 1.5 gives 20 clamped or 25
			// unclamped, while lerp 0.25 gives 12.5 either way.
			var result = _clamp.SafeGetOrDefault(true) ? Mathf.Lerp(start, end, lerp) : Mathf.LerpUnclamped(start, end, lerp);
			_target.SafeSetValue(result);
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add(_target.GetDrivenPropertySetValue());
		}

		private void Register(bool toggle){
			_from.SafeRegister(ref _registerFrom, this, OnTValueChangedCallback, toggle);
			_to.SafeRegister(ref _registerTo, this, OnTValueChangedCallback, toggle);
		}

		private void OnGetterChange(){
			// Keeps the subscription only while the component can execute and is active and
			// enabled, then recomputes the output.
			Register(this.SafeCanExecute() && isActiveAndEnabled);
			OnValueChanged();
		}
	}
}
