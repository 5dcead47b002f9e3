/*
 * Sets each incoming float as a CanvasGroup's alpha and reports the alpha setter as a driven
 * property, in addition to the base class's entries.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetCanvasGroup : FloatTarget{
		[SerializeField] private CanvasGroup _group;

		protected override void UpdateTarget(float value){
			_group.SafeSetAlpha(value);
		}
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_group, UnityPropertyPaths.GetSetterPropertyPath(nameof(_group.alpha))));
		}
	}
}
