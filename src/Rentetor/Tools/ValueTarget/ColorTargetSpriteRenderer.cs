/*
 * Sets each incoming color on a SpriteRenderer and reports the renderer's color setter as a driven
 * property, in addition to the base class's entries.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class ColorTargetSpriteRenderer : ColorTarget{
		[SerializeField] private SpriteRenderer _renderer;

		protected override void UpdateTarget(Color value){
			_renderer.SafeSetColor(value);
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_renderer, UnityPropertyPaths.GetSetterPropertyPath(nameof(_renderer.color))));
		}
	}
}
