/*
 * Drives a float target along an animation curve when the state turns on or off, with separate
 * serialized settings for each direction. Setting a state applies its first sample at once and
 * enables the component only if more frames are needed. Update then adds frame time until the step
 * reports it is done. Init sets a default, inactive setting, which only disables updates.
 */
using Values;
using Rentetor.Tools.ValueTarget;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region StateAnimCurve

	[AddComponentMenu("Rentetor/GUI/StateComponent/StateAnimCurve")]
	class StateAnimCurve : StateComponent
	{
		#region Properties

		[System.Serializable]
		private struct SFloatAnimState
		{
			public bool Active;
			public bool Loop;
			public bool Synchronize;
			public FloatValueRef Duration;
			public CurveValueRef Curve;
		}

		[SerializeField]
		private SFloatAnimState _on;

		[SerializeField]
		private SFloatAnimState _off;

		[SerializeField]
		private FloatTarget _target = null;

		private SFloatAnimState _current;

		private float _time;

		#endregion

		protected override void StateInit()
		{
			SetState(default);
		}

		protected override void StateOn()
		{
			SetState(_on);
		}

		protected override void StateOff()
		{
			SetState(_off);
		}

		private void Update()
		{
			if (!_current.Active)
			{
				enabled = false;
				return;
			}

			_time += Time.deltaTime;

			UpdateState(_current, _time, out var stop);

			enabled = !stop;
		}

		private void SetState(SFloatAnimState state)
		{
			_current = state;

			if (!state.Active)
			{
				enabled = false;
				return;
			}

			_time = 0f;

			UpdateState(state, _time, out var stop);

			enabled = !stop;
		}

		private void UpdateState(SFloatAnimState state, float time, out bool stop)
		{
			var duration = state.Duration.GetValue;

			// A NaN or non-positive duration jumps straight to the curve's value at 1 and stops.
			if (float.IsNaN(duration) || duration <= 0f)
			{
				_target.SafeSetValue(_current.Curve.Evaluate(1f));

				stop = true;

				return;
			}

			if (!state.Loop && time >= duration)
			{
				_target.SafeSetValue(_current.Curve.Evaluate(1f));

				stop = true;

				return;
			}

			// With Synchronize set, the curve is sampled from global time rather than time since
			// the state began. For example, with duration 2 and Time.time 5 it evaluates at 2.5.
			time = state.Synchronize ? Time.time : time;

			_target.SafeSetValue(_current.Curve.Evaluate(time / duration));

			stop = false;
		}
	}

	#endregion
}
