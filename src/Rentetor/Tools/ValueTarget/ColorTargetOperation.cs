/*
 * Combines each incoming color with a second color read from a getter, optionally clamps the
 * result and applies the input alpha, then forwards it to another color target, whose _valueRef is
 * reported as driven.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.Serialization;

namespace Rentetor.Tools.ValueTarget{
	public class ColorTargetOperation : ColorTarget{
		[SerializeField] private EColorOperation _operator;
		
		[SerializeField] private bool _clamp = true;
		[SerializeField] private bool _ignoreAlpha = true;
		
		[SerializeField] private ColorTargetGetter _color;
		[SerializeField] private ColorTarget _target;

		protected override void UpdateTarget(Color value){
			Color result = Operation(value, _color.SafeGetValue(), _operator);
			if(_clamp){ result = result.Clamp(); }
			// This runs after clamping, so with _ignoreAlpha the alpha of the input color is what
			// reaches SetAlpha.
			if(_ignoreAlpha){ result = result.SetAlpha(value.a); }
			_target.SafeSetValue(result);
		}
		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_target, nameof(_valueRef)));
		}

		/// <summary>
		/// None and any unlisted value return the first color unchanged. Add, Minus and Multiply
		/// work per channel, alpha included.
		/// </summary>
		private Color Operation(Color color, Color color2, EColorOperation op){
			Color result;
			switch(op){
				case EColorOperation.None:
				default:
					return color;
				case EColorOperation.Add:
					return color + color2;
				case EColorOperation.Minus:
					return color - color2;
				case EColorOperation.Multiply:
					return color * color2;
				case EColorOperation.WhiteLerp:
					result = color;
					// Each of the four channels (r, g, b, a) moves toward 1 by the matching
					// channel of color2, and Mathf.Lerp clamps t to 0..1. For example, 0.2 with t
					// 0.5 gives 0.6.
					for(int i = 0; i < 4; i++){
						float start = color[i];
						float t = color2[i];
						result[i] = Mathf.Lerp(start, 1, t);
					}
					return result;
				case EColorOperation.BlackLerp:
					result = color;
					// Same as above but toward 0: 0.2 with t 0.5 gives 0.1.
					for(int i = 0; i < 4; i++){
						float start = color[i];
						float t = color2[i];
						result[i] = Mathf.Lerp(start, 0, t);
					}
					return result;
			}
		}

		public enum EColorOperation{
			None,
			Add,
			Minus,
			Multiply,
			WhiteLerp,
			BlackLerp
		}
	}
}
