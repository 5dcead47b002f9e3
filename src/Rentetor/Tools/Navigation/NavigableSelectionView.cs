/*
 * Supplies the rectangle and settings for showing a selection frame around a navigable.
 */
using Rentetor.Tools.GUI;
using UnityEngine;
using Values;

namespace Rentetor.Tools.Navigation;

public class NavigableSelectionView : MonoBehaviour, IRectProvider {
	[SerializeField]
	private BoolValueRef _hideFrame;
	
	[SerializeField]
	private RectMasterValueReference _targetMaster;

	[SerializeField]
	private RectTransformValueRef _targetRect;

	public BoolValueRef HideFrame {
		get => _hideFrame;
		private set => _hideFrame = value;
	}

	public RectMaster TargetMaster => _targetMaster.SafeGetOrDefault();

	public bool TryGetWorldRect(out Rect rect) {
		// Uses the configured rect, or this object's own RectTransform when none is set; false
		// only when neither exists.
		var target = _targetRect.SafeGetNotNullOrDefault(transform as RectTransform);
		if(target.IsNotNull()) {
			rect = target.GetWorldRect();
			return true;
		}
		rect = default;
		return false;
	}
}
