/*
 * While the state is on, copies a color from a getter to a target and copies it again on every
 * change the getter reports. Turning on subscribes and applies the current color at once. Turning
 * off unsubscribes and leaves the last color in place.
 */
using Rentetor.Tools.ValueTarget;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region StateColorSwap

	[AddComponentMenu("Rentetor/GUI/StateComponent/StateColorSwap")]
	class StateColorSwap : StateComponent
	{
		#region Properties

		[SerializeField]
		private ColorTargetGetter _getter = null;

		[SerializeField, ShowIfGroup("_values"), HideReferenceObjectPicker, HideLabel]
		private ColorTarget _target = null;

		private Action<Color> _onGetterChangeCallback;

		private Action<Color> OnGetterChangeCallback => _onGetterChangeCallback ??= OnGetterChange;

		#endregion

		protected override void StateInit()
		{

		}

		protected override void StateOn()
		{
			RegisterGetter(true);
			ApplyValue(_getter.GetValue());
		}

		protected override void StateOff()
		{
			RegisterGetter(false);
		}

		private void ApplyValue(Color value)
		{
			_target.SafeSetValue(value);
		}

		private void RegisterGetter(bool toggle)
		{
			_getter.Register(this, OnGetterChangeCallback, toggle);
		}

		private void OnGetterChange(Color value)
		{
			ApplyValue(value);
		}

		/// <summary>
		/// This editor button appears only when no getter is assigned. It adds a getter component
		/// to this object and assigns it.
		/// </summary>
		[Button("Create Getter"), PropertyOrder(-1), ShowIf("@_getter == null")]
		private void CreateGetter()
		{
			_getter = gameObject.AddComponentEx<ColorTargetGetter>();
		}
	}

	#endregion
}
