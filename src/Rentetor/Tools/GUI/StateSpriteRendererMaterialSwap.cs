/*
 * Puts a shared material on a sprite renderer when the state turns on. While the state is on, it
 * reapplies the material whenever the referenced renderer changes. Turning off stops listening and
 * does not restore the previous material.
 */
using Rentetor.Tools.References;
using Values;
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region StateSpriteRendererMaterialSwap

	[AddComponentMenu("Rentetor/GUI/StateComponent/StateSpriteRendererMaterialSwap")]
	class StateSpriteRendererMaterialSwap : StateComponent
	{
		[SerializeField]
		private SpriteRendererValueRef _target = null;

		[SerializeField]
		private Material _material = null;

		private SpriteRendererReference _register;

		private Action _onReferenceChangeCallback;

		private Action OnReferenceChangeCallback => _onReferenceChangeCallback ??= OnReferenceChange;

		protected override void StateInit()
		{

		}

		protected override void StateOn()
		{
			Register(true);
			ApplyValue(_material);
		}

		protected override void StateOff()
		{
			Register(false);
		}

		private void Register(bool toggle)
		{
			_target.ListenValueRef(this, OnReferenceChangeCallback, ref _register, toggle);
		}

		private void ApplyValue(Material value)
		{
			var target = _target.SafeGetOrDefault().Safe();

			if (target == null)
				return;

			target.sharedMaterial = value;
		}

		private void OnReferenceChange()
		{
			// Reuses StateOn so that a newly referenced renderer gets the material straight away.
			StateOn();
		}
	}
	#endregion
}
