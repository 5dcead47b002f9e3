/*
 * Rotates a RectTransform about Z by a fixed angle inside its parent and resizes it to the
 * parent's bounding box at that angle, so the rotated rect still covers the parent. Position,
 * rotation, scale, anchors and size are driven while enabled. It recomputes in LateUpdate when it
 * is dirty or the transform has changed, or at once when it is marked dirty in a frame that has
 * already updated.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	[RequireComponent(typeof(RectTransform))]
	public class RectRotation : UIBehaviour
	{
		[SerializeField] private float _zRotationDeg;
		private const DrivenTransformProperties LockTransformConfiguration =
			DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Rotation | DrivenTransformProperties.Scale
			| DrivenTransformProperties.Anchors | DrivenTransformProperties.SizeDelta; //16374

		private DrivenRectTransformTracker _tracker;
		private bool _isDirty;
		private int _lastUpdateFrameCount;
		private RectTransform _rect;
		private RectTransform _parent;

		/// <summary>
		/// Cached lazily, and Unity's == null test lets a destroyed or cleared cache resolve again.
		/// Clear empties both caches so that a parent change is picked up.
		/// </summary>
		private RectTransform Rect => _rect == null ? _rect = transform as RectTransform : _rect;
		private RectTransform Parent => _parent == null ? _parent = Rect.parent as RectTransform : _parent;


		protected override void OnEnable()
		{
			base.OnEnable();
			Register(true);
			UpdateRect();
		}

		protected override void OnDisable()
		{
			Clear();
			Register(false);
			base.OnDisable();
		}

		private void LateUpdate()
		{
			if (_isDirty || transform.hasChanged)
			{
				_isDirty = false;
				transform.hasChanged = false;
				UpdateRect();
			}
		}

		protected override void OnTransformParentChanged()
		{
			Clear();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			SetDirty();
		}

		protected override void OnDidApplyAnimationProperties()
		{
			base.OnDidApplyAnimationProperties();
			SetDirty();
		}


		public void Clear()
		{
			_tracker.Clear();
			_rect = null;
			_parent = null;
			SetDirty();
		}

		public void SetDirty()
		{
			_isDirty = true;
			// If an update already ran in the current frame, the change is applied now instead of
			// waiting for the next LateUpdate.
			if (_lastUpdateFrameCount == SafeEditorUtility.SafeGetFrameCount())
			{
				UpdateRect();
			}
		}

		private void Register(bool toggle)
		{
			if (toggle is false)
			{
				_tracker.Clear();
				return;
			}

			_tracker.Add(this, (RectTransform)transform, LockTransformConfiguration);
		}


		private void UpdateRect()
		{
			_isDirty = false;
			_lastUpdateFrameCount = SafeEditorUtility.SafeGetFrameCount();
			SynchronizeRect();
			LayoutUtilities.SafeRequestRebuildLayout(Rect);
		}

		private void SynchronizeRect()
		{
			RectTransform parent = Parent;
			// When the parent is not a RectTransform, nothing is changed.
			if (parent)
			{
				RectTransform self = Rect;

				Rect parentRect = parent.rect;

				Quaternion rot = Quaternion.Euler(0, 0, _zRotationDeg);

				self.localRotation = rot;
				self.localScale = Vector3.one;
				self.anchoredPosition = Vector3.zero;
				self.anchorMin = Vector2.zero;
				self.anchorMax = Vector2.one;
				float rad = _zRotationDeg * Mathf.Deg2Rad;
				float sin = Mathf.Abs(Mathf.Sin(rad));
				float cos = Mathf.Abs(Mathf.Cos(rad));
				// Example: a 200 x 100 parent at 90 degrees gives sin 1 and cos 0, so the size
				// becomes 100 x 200, which covers the parent exactly once rotated. At 45 degrees
				// both factors are about 0.707, giving a size of about 212 x 212.
				self.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cos * parentRect.width + sin * parentRect.height);
				self.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sin * parentRect.width + cos * parentRect.height);
			}
		}

		private float CalculScaleOn1Dimension(float localA, float lossyA, float localB, float lossyB)
		{
			float invers = lossyA != 0 ? localA / lossyA : 1;
			float fit = localB != 0 ? lossyB / localB : 1;

			return invers * fit  * localB;
		}
	}
}
