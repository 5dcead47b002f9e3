/*
 * Sets incoming colors on a TextMeshPro text. It reports the text's m_fontColor field as driven,
 * naming it directly rather than through a setter path.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using TMPro;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget{
	public class ColorTargetTMP : ColorTarget{
		[SerializeField] private TMP_Text _text;

		protected override void UpdateTarget(Color value){
			_text.SafeSetColor(value);
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked){
			base.FillDrivenProperty(tracked);
			tracked.Add((_text, "m_fontColor"));
		}
	}
}
