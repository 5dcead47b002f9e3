/*
 * Animates a color target through a gradient each time the state switches, using one serialized
 * setting for on and one for off. The first sample is applied when the state is set, and the
 * component stays enabled only while frames remain. Update accumulates elapsed time and resamples.
 * Init's default setting is inactive, so it just turns updates off.
 */
using Values;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region StateAnimGradient

	[AddComponentMenu("Rentetor/GUI/StateComponent/StateAnimGradient")]
	class StateAnimGradient : StateComponent
	{
		#region Properties

		[System.Serializable]
		private struct SGradientAnimState
		{
			public bool Active;
			public bool Loop;
			public bool Synchronize;
			public FloatValueRef Duration;
			public ColorGradientValueRef Gradient;
		}

		[SerializeField]
		private SGradientAnimState _on;

		[SerializeField]
		private SGradientAnimState _off;

		[SerializeField]
		private ColorTarget _target = null;

		private SGradientAnimState _current;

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

		private void SetState(SGradientAnimState state)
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

		private void UpdateState(SGradientAnimState state, float time, out bool stop)
		{
			var duration = state.Duration.GetValue;

			if (float.IsNaN(duration) || duration <= 0f)
			{
				_target.SafeSetValue(_current.Gradient.Evaluate(1f));

				stop = true;

				return;
			}

			// Without looping, the animation ends once elapsed time reaches the duration and sets
			// the gradient's color at 1. With looping, the sample point keeps growing past 1; for
			// example, 3 seconds into a 2-second duration it evaluates at 1.5.
			if (!state.Loop && time >= duration)
			{
				_target.SafeSetValue(_current.Gradient.Evaluate(1f));

				stop = true;

				return;
			}

			time = state.Synchronize ? Time.time : time;

			_target.SafeSetValue(_current.Gradient.Evaluate(time / duration));

			stop = false;
		}
	}

	#endregion
}
