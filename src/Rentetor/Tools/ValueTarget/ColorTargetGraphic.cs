/*
 * Applies each incoming color to a UI Graphic and reports that graphic's color setter as a driven
 * property, in addition to the base class's entries.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget{
	public class ColorTargetGraphic : ColorTarget{
		/// <summary>
		/// FormerlySerializedAs lets data saved under the name _image keep loading into this field.
		/// </summary>
		[FormerlySerializedAs("_image")] [SerializeField] private Graphic _graphic;

		protected override void UpdateTarget(Color value){
			_graphic.SafeSetColor(value);
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_graphic, UnityPropertyPaths.GetSetterPropertyPath(nameof(_graphic.color))));
		}
	}
}
