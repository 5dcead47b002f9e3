/*
 * Moves its RectTransform toward the master rect over several frames instead of snapping to it.
 * UpdateSlave only wakes the component. Update then smooth-damps position and size every frame
 * until the rect is close enough, snaps it to the target and goes back to sleep.
 */
using Values;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[RequireComponent(typeof(RectTransform))]
	public class RectSlaveSmooth : ARectSlave
	{
		[SerializeField] private FloatValueRef _precision = 0.1f;
		[SerializeField] private SmoothDampValueRef _position = 0.2f;
		[SerializeField] private SmoothDampValueRef _size = 0.2f;
		[SerializeField] private BoolValueRef _resetOnActivation;

		private DrivenRectTransformTracker _tracker;
		private bool _sleep;
		private Rect _velocity;


		private void Update()
		{
			if (_sleep || TryGetMasterRect(out Rect worldRect) is false)
			{
				return;
			}

			RectTransform slave = transform as RectTransform;
			Rect r = slave.GetWorldRect();

			// Only position is tested, and the squared distance is compared with _precision
			// directly: with the default of 0.1, it stops once the rect is within about 0.32
			// units.
			if ((worldRect.position - r.position).sqrMagnitude < _precision)
			{
				_sleep = true;
				_velocity = default;

				ApplyRect(slave, worldRect);
				return;
			}

			Rect v = r.SmoothDamp(worldRect, ref _velocity, _position, _size);
			ApplyRect(slave, v);
		}


		protected override void AdditionalRegister(bool toggle)
		{
			base.AdditionalRegister(toggle);

			// When reactivated from sleep with _resetOnActivation set, it jumps straight to the
			// master rect and stays asleep instead of animating there.
			if (_sleep && toggle && _resetOnActivation && TryGetMasterRect(out Rect worldRect))
			{
				RectTransform slave = transform as RectTransform;
				_sleep = true;
				_velocity = default;

				ApplyRect(slave, worldRect);
				return;
			}

			_sleep = toggle is false;
			if (toggle)
			{
				return;
			}

			_tracker.Clear();
		}

		protected override void UpdateSlave()
		{
			if (TryGetMasterRect(out Rect worldRect) is false)
			{
				_tracker.Clear();
				return;
			}

			_sleep = false;
		}

		protected void ApplyRect(RectTransform slave, Rect worldRect)
		{
			_tracker.Add(this, slave, DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Rotation
				| DrivenTransformProperties.Scale | DrivenTransformProperties.SizeDelta);
			slave.ApplyWorldRect(worldRect);
		}
	}
}
