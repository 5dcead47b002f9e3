/*
 * Sets each incoming float as a LayoutElementFolded's FoldValue and reports that setter as a
 * driven property, in addition to the base class's entries.
 */
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetLayoutElementFolded : FloatTarget{
		[SerializeField] private LayoutElementFolded _target;

		protected override void UpdateTarget(float value){
			_target.FoldValue = value;
		}
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_target, RentetorPropertyPaths.GetSetterPropertyPath(nameof(_target.FoldValue))));
		}
	}
}
