/*
 * Writes the same float into every LayoutElement size field that the flags select, and reports no
 * driven properties.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetLayoutElement : FloatTarget{
		[SerializeField] private LayoutElement _layoutElement;
		[SerializeField] private TargetFlag _targetFlag;

		/// <summary>
		/// Flags combine freely. For example, MinWidth | PreferredWidth with value 120 sets both
		/// widths to 120, while the height and flexible fields stay as they are.
		/// </summary>
		[Flags] private enum TargetFlag{
			None = 0,
			MinWidth = 1 << 0,
			PreferredWidth = 1 << 1,
			MinHeight = 1 << 2,
			PreferredHeight = 1 << 3,
			FlexibleWidth = 1 << 4,
			FlexibleHeight = 1 << 5,
		}

		protected override void UpdateTarget(float value){
			// None returns before the LayoutElement is touched at all.
			if(_targetFlag == 0){ return; }
			if(_targetFlag.HasFlag(TargetFlag.MinWidth)){_layoutElement.minWidth = value;}
			if(_targetFlag.HasFlag(TargetFlag.PreferredWidth)){_layoutElement.preferredWidth = value;}
			if(_targetFlag.HasFlag(TargetFlag.MinHeight)){_layoutElement.minHeight = value;}
			if(_targetFlag.HasFlag(TargetFlag.PreferredHeight)){_layoutElement.preferredHeight = value;}
			if(_targetFlag.HasFlag(TargetFlag.FlexibleWidth)){_layoutElement.flexibleWidth = value;}
			if(_targetFlag.HasFlag(TargetFlag.FlexibleHeight)){_layoutElement.flexibleHeight = value;}
		}
	}
}
