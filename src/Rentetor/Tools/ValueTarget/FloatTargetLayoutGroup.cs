/*
 * Writes one float into the selected padding, spacing and cell-size settings of a LayoutGroup.
 * Padding edges get the value rounded to an int, while spacing and cell size get it unrounded.
 * Padding is rebuilt from a cached RectOffset and assigned again on every update. Spacing and cell
 * size are only set where the concrete group type has them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget{
	public class FloatTargetLayoutGroup : FloatTarget{
		[SerializeField] private LayoutGroup _layoutGroup;

		[SerializeField] private GridTargetFlag _targetFlag;

		/// <summary>
		/// GridTargetFlag and VHTargetFlag use the same bit values, so casting between them keeps
		/// the selection. VHTargetFlag's single Spacing name covers both spacing bits, and it has
		/// no cell-size names.
		/// </summary>
		[Flags] private enum GridTargetFlag{
			None = 0,
			PaddingLeft = 1 << 0,
			PaddingRight = 1 << 1,
			PaddingH = PaddingLeft | PaddingRight,
			PaddingTop = 1 << 2,
			PaddingBottom = 1 << 3,
			PaddingV = PaddingTop | PaddingBottom,
			Padding = PaddingH | PaddingV,
			SpacingX = 1 << 4,
			SpacingY = 1 << 5,
			Spacing = SpacingX | SpacingY,
			CellSizeX = 1 << 6,
			CellSizeY = 1 << 7,
			CellSize = CellSizeX | CellSizeY,
		}
		[Flags] private enum VHTargetFlag{
			None = 0,
			PaddingLeft = 1 << 0,
			PaddingRight = 1 << 1,
			PaddingH = PaddingLeft | PaddingRight,
			PaddingTop = 1 << 2,
			PaddingBottom = 1 << 3,
			PaddingV = PaddingTop | PaddingBottom,
			Padding = PaddingH | PaddingV,
			Spacing = (1 << 4) | (1 << 5),
		}

		private RectOffset _rectOffset;
		/// <summary>
		/// Created on first access. GetRectOffset may later replace it with a new instance.
		/// </summary>
		private RectOffset RectOffset => _rectOffset ??= new RectOffset();

		private VHTargetFlag LinearTargetFlag{
			get => (VHTargetFlag)_targetFlag;
			set => _targetFlag = (GridTargetFlag)value;
		}

		/// <summary>
		/// True when no group is assigned or when the group is a grid.
		/// </summary>
		private bool ShowGridTarget => _layoutGroup == null || _layoutGroup is GridLayoutGroup;
		protected override void UpdateTarget(float value){
			if(_targetFlag == 0){ return; }

			// Mathf.RoundToInt rounds halves to even, so 12.5 gives 12 and 12.6 gives 13.
			var intValue = Mathf.RoundToInt(value);
			var rectOffset = GetRectOffset(_layoutGroup);
			if(_targetFlag.HasFlag(GridTargetFlag.PaddingLeft)){rectOffset.left = intValue;}
			if(_targetFlag.HasFlag(GridTargetFlag.PaddingRight)){rectOffset.right = intValue;}
			if(_targetFlag.HasFlag(GridTargetFlag.PaddingTop)){rectOffset.top = intValue;}
			if(_targetFlag.HasFlag(GridTargetFlag.PaddingBottom)){rectOffset.bottom = intValue;}
			// Assigned even when no padding flag is set; in that case the current edges are copied
			// back unchanged.
			_layoutGroup.padding = rectOffset;

			switch (_layoutGroup){
				// A horizontal or vertical group has a single spacing value, set when either
				// spacing bit is present. Without those bits, or for any other group type, nothing
				// further changes.
				case HorizontalOrVerticalLayoutGroup hvlg when _targetFlag.HasFlag(GridTargetFlag.SpacingX) || _targetFlag.HasFlag(GridTargetFlag.SpacingY):
					hvlg.spacing = value;
					break;
				case GridLayoutGroup glg:
					if(_targetFlag.HasFlag(GridTargetFlag.SpacingX)){
						glg.spacing = glg.spacing.SetX(value);
					}
					if(_targetFlag.HasFlag(GridTargetFlag.SpacingY)){
						glg.spacing = glg.spacing.SetY(value);
					}

					if(_targetFlag.HasFlag(GridTargetFlag.CellSizeX)){
						glg.cellSize = glg.cellSize.SetX(value);
					}
					if(_targetFlag.HasFlag(GridTargetFlag.CellSizeY)){
						glg.cellSize = glg.cellSize.SetY(value);
					}
					break;
			}
		}

		private RectOffset GetRectOffset(LayoutGroup group){
			var result = RectOffset;
			var groupOffset = group.padding;
			// After the first update the group holds the cached instance, so each later call
			// copies it into a fresh RectOffset and caches that. The padding assignment therefore
			// always receives a different object from the one the group already holds.
			if(groupOffset == result){
				_rectOffset = result = new RectOffset(groupOffset.left, groupOffset.right, groupOffset.top, groupOffset.bottom);
				return result;
			}
			result.left = groupOffset.left;
			result.right = groupOffset.right;
			result.top = groupOffset.top;
			result.bottom = groupOffset.bottom;
			return result;
		}
	}
}
