/*
 * Sends one color to several nested color targets in list order and marks each nested target's
 * _valueRef as driven. A null or empty list makes both methods do nothing.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class ColorTargetList : ColorTarget{
		[SerializeField] private List<ColorTarget> _targets;

		protected override void UpdateTarget(Color value){
			if(_targets.IsNullOrEmpty()){ return; }
			foreach(var target in _targets){
				target.SafeSetValue(value);
			}
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			if(_targets.IsNullOrEmpty()){ return; }
			foreach(var target in _targets){
				// nameof gives the string "_valueRef", the field name that every ColorTarget
				// shares.
				tracked.Add((target, nameof(_valueRef)));
			}
		}
	}
}
