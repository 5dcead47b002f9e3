/*
 * Writes one float into the selected anchor components of a RectTransform and locks them through a
 * DrivenRectTransformTracker. Each update releases the previous lock, writes the chosen anchorMin
 * and anchorMax parts, registers the lock again for exactly those parts and requests a layout
 * rebuild. Disabling the component releases the lock.
 */
using System;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.Serialization;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetAnchors : FloatTarget{
		[SerializeField] private RectTransform _rect;
		[SerializeField] private TargetFlag _targetFlag;
		[SerializeField] private bool _clamp01 = true;

		private DrivenRectTransformTracker _tracker;

		/// <summary>
		/// Each single bit maps to one anchor component. X, Y and Point are combinations of those
		/// bits.
		/// </summary>
		[Flags] private enum TargetFlag{
			None = 0,
			XMin = 1 << 0,
			XMax = 1 << 1,
			X = XMin | XMax,
			YMin = 1 << 2,
			YMax = 1 << 3,
			Y = YMin | YMax,
			Point = X | Y
		}

		protected override void OnAfterOnEnable(){
			base.OnAfterOnEnable();
		}

		protected override void OnBeforeOnDisable(){
			_tracker.Clear();
			base.OnBeforeOnDisable();
		}

		protected override void UpdateTarget(float value){
			_tracker.Clear();
			// The tracker is cleared before this check, so a None flag or a missing rect still
			// releases earlier locks.
			if(_targetFlag == 0 || _rect == null){ return; }
			if(_clamp01){
				// Mathf.Clamp01 returns NaN unchanged, so NaN is mapped to 0 here; 1.3 becomes 1.
				// When _clamp01 is off, every value passes through, NaN included.
				if(float.IsNaN(value)){
					value = 0;
				}
				else{
					value = Mathf.Clamp01(value);
				}
			}
			var anchorMax = _rect.anchorMax;
			var anchorMin = _rect.anchorMin;
			if(_targetFlag.HasFlag(TargetFlag.XMin)){ anchorMin.x = value; }
			if(_targetFlag.HasFlag(TargetFlag.XMax)){ anchorMax.x = value; }
			if(_targetFlag.HasFlag(TargetFlag.YMin)){ anchorMin.y = value; }
			if(_targetFlag.HasFlag(TargetFlag.YMax)){ anchorMax.y = value; }
			var driven = GetDriven(_targetFlag);
			_tracker.Add(this, _rect, driven);
			// driven is built from the same flags, so anchorMin is only written when a min
			// component is selected, and likewise for max.
			if(driven.HasFlag(DrivenTransformProperties.AnchorMinX) || driven.HasFlag(DrivenTransformProperties.AnchorMinY)){ _rect.anchorMin = anchorMin; }
			if(driven.HasFlag(DrivenTransformProperties.AnchorMaxX) || driven.HasFlag(DrivenTransformProperties.AnchorMaxY)){ _rect.anchorMax = anchorMax; }
			_rect.SafeRequestRebuildLayout();
		}

		private DrivenTransformProperties GetDriven(TargetFlag target){
			DrivenTransformProperties result = 0;
			if(target.HasFlag(TargetFlag.XMin)){ result |= DrivenTransformProperties.AnchorMinX; }
			if(target.HasFlag(TargetFlag.XMax)){ result |= DrivenTransformProperties.AnchorMaxX; }
			if(target.HasFlag(TargetFlag.YMin)){ result |= DrivenTransformProperties.AnchorMinY; }
			if(target.HasFlag(TargetFlag.YMax)){ result |= DrivenTransformProperties.AnchorMaxY; }
			return result;
		}
	}
}
