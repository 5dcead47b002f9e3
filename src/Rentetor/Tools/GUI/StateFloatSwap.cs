/*
 * While the state is on, pushes a float from a getter into a target, either instantly or by
 * smoothing toward it over frames. Each reported value becomes the goal. Without smoothing, the
 * value is set at once and updates stay off. With smoothing, Update runs SmoothStep every frame
 * until the target settles. Turning off unsubscribes and halts any smoothing, leaving the target
 * where it is.
 */
using Values;
using Rentetor.Tools.ValueTarget;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region StateFloatSwap

	[AddComponentMenu("Rentetor/GUI/StateComponent/StateFloatSwap")]
	class StateFloatSwap : StateComponent
	{
		#region Properties

		[SerializeField]
		private FloatTargetGetter _getter = null;

		[SerializeField, ShowIfGroup("_values"), HideReferenceObjectPicker, HideLabel]
		private FloatTarget _target = null;

		[SerializeField]
		private BoolValueRef _smoothDamp = null;

		[SerializeField]
		private FloatValueRef _smoothPrecision = null;

		[SerializeField]
		private FloatValueRef _smoothTime = null;

		[SerializeField]
		private FloatValueRef _smoothSpeed = null;

		private Action<float> _onGetterChangeCallback;

		private float _targetValue;

		private float _smoothVelocity;

		private Action<float> OnGetterChangeCallback => _onGetterChangeCallback ??= OnGetterChange;

		private bool IsSmoothDamp => _smoothDamp;

		#endregion

		protected override void StateInit()
		{
			enabled = false;
		}

		protected override void StateOn()
		{
			RegisterGetter(true);
			ApplyValue(_getter.GetValue());
		}

		protected override void StateOff()
		{
			RegisterGetter(false);
			enabled = false;
		}

		private void Update()
		{
			enabled = SmoothStep();
		}

		private void ApplyValue(float value)
		{
			_targetValue = value;

			if (!IsSmoothDamp)
			{
				SetValue(value);
				enabled = false;
				return;
			}

			enabled = true;
		}

		private void SetValue(float value)
		{
			_target.SafeSetValue(value);
		}

		private bool SmoothStep()
		{
			var value = _target.SafeGetValue(_targetValue);

			// The target settles once both the remaining distance and the velocity are below the
			// precision. For example, with precision 0.01, goal 1, current 0.995 and velocity
			// 0.002, it snaps to 1 and updates stop.
			if (MathF.Abs(_targetValue - value) < _smoothPrecision && _smoothVelocity < _smoothPrecision)
			{
				_smoothVelocity = 0f;
				SetValue(_targetValue);
				return false;
			}

			// _smoothTime sets the damping and _smoothSpeed caps the speed. Velocity carries over
			// between frames in _smoothVelocity.
			value = Mathf.SmoothDamp(value, _targetValue, ref _smoothVelocity, _smoothTime, _smoothSpeed, Time.deltaTime);
			SetValue(value);
			return true;
		}

		private void RegisterGetter(bool toggle)
		{
			_getter.Register(this, OnGetterChangeCallback, toggle);
		}

		private void OnGetterChange(float value)
		{
			ApplyValue(value);
		}

		[Button("Create Getter"), PropertyOrder(-1), ShowIf("@_getter == null")]
		private void CreateGetter()
		{
			_getter = gameObject.AddComponentEx<FloatTargetGetter>();
		}
	}

	#endregion
}
