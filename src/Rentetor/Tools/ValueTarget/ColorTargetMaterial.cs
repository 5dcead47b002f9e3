/*
 * Pushes incoming colors into a MaterialSetColor component and reports its Color setter as a
 * driven property.
 */
using System.Collections.Generic;
using Rentetor.Tools.Graphics;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.Serialization;

namespace Rentetor.Tools.ValueTarget{
	internal class ColorTargetMaterial : ColorTarget{
		[SerializeField] private MaterialSetColor _target;

		protected override void UpdateTarget(Color value){
			// Unity's object truth test skips the write when the reference is unassigned or
			// destroyed.
			if(_target){
				_target.Color = value;
			}
		}
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_target, RentetorPropertyPaths.GetSetterPropertyPath(nameof(_target.Color))));
		}
	}
}
