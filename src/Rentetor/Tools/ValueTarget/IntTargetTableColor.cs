/*
 * Looks up an int in a color table, forwards the color it finds to a color target, and marks that
 * target's _valueRef as driven.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class IntTargetTableColor : IntTarget{
		[SerializeField] private GUI.IntColorTable _table;
		[SerializeField] private ColorTarget _target;

		protected override void UpdateTarget(int value){
			if(_table.IsNotNull() && _table.TryGetValue(value, out var color)){
				_target.SafeSetValue(color);
			}
			else{
				// A missing table or missing key yields default(Color), with all four channels at
				// 0.
				_target.SafeSetValue(default);
			}
		}
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_target, nameof(_valueRef)));
		}
	}
}
