/*
 * Sets each incoming float as an Image's fillAmount and reports the fillAmount setter as a driven
 * property, together with the base class's entries.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetFillImage : FloatTarget{
		[SerializeField] private Image _image;

		protected override void UpdateTarget(float value){
			_image.SafeSetFillAmount(value);
		}
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_image, UnityPropertyPaths.GetSetterPropertyPath(nameof(_image.fillAmount))));
		}
	}
}
