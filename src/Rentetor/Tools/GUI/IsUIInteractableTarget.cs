/*
 * Copies a UIInteractable's AllowInteraction into a BoolTarget while enabled, in edit mode as well
 * as play mode. It also adds the target's set-value property to the driven-property set passed to
 * FillDrivenProperty.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
	[ExecuteAlways]
	internal class IsUIInteractableTarget : UIBehaviour, IPropertyDriverObject
	{
		[SerializeField] private UIInteractable _interactable;
		[SerializeField] private BoolTarget _target;

		/// <summary>
		/// This is the interactable currently listened to. It is handed by ref to Listen, which can
		/// update it.
		/// </summary>
		private UIInteractable _register;
		private Action<bool> _onInteractableChangeCallback;

		private Action<bool> OnInteractableChangeCallback => _onInteractableChangeCallback ?? (_onInteractableChangeCallback = OnInteractableChange);

		/// <inheritdoc />
		protected override void OnEnable()
		{
			base.OnEnable();
			Register(true);
			// Pushes the current value immediately, because AllowInteraction raises its event only
			// when the value actually changes.
			OnInteractableChange(_interactable.AllowInteraction);
		}

		/// <inheritdoc />
		protected override void OnDisable()
		{
			// Unregisters before calling the base, the reverse of the order in OnEnable.
			Register(false);
			base.OnDisable();
		}

		public void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			tracked.Add(_target.GetDrivenPropertySetValue());
		}

		private void Register(bool toggle)
		{
			_interactable.Listen(ref _register, OnInteractableChangeCallback, toggle);
		}

		private void OnInteractableChange(bool interaction)
		{
			// Drops notifications when execution isn't allowed or the component is inactive, so
			// nothing is written while disabled.
			if (!this.SafeCanExecute() || !isActiveAndEnabled)
				return;

			_target.SafeSetValue(interaction);
		}

		private void OnValueChange()
		{
			if (!this.SafeCanExecute() || !isActiveAndEnabled)
				return;
			Register(true);
			OnInteractableChange(_interactable.AllowInteraction);
		}
	}
}
