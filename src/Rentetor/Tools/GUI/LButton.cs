/*
 * Turns pointer and submit events into a click callback and drives three BoolTargets (enabled,
 * hover, pressed) from the button's state. The pointer and submit handlers update the _pointerIn
 * and _buttonDown flags, then call CheckState, which pushes those flags and the combined
 * interactability to the targets. A click fires only while the component's own flag, IsActive and
 * the required UIInteractable all allow it. Changes of the UIInteractable arrive through
 * OnInteractionChanged, which is subscribed in OnEnable and removed in OnDisable and OnDestroy.
 * Listeners for clicks and for interactability changes are added or removed with a toggle flag.
 */
using System;
using Rentetor.Tools.Navigation;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
	/// <summary>
	/// Base class for button functionnality
	/// Can be use with navigation system
	/// </summary>
	[AddComponentMenu("Rentetor/GUI/LButton")]
	[RequireComponent(typeof(UIInteractable))]
	public class LButton :
		UIBehaviour,
		IUpdateable<Action<bool>>,
		ISubmitHandler,
		ISubmitDownHandler,
		ISubmitUpHandler,
		IPointerEnterHandler,
		IPointerExitHandler,
		IPointerClickHandler,
		IPointerDownHandler,
		IPointerUpHandler
	{
		[SerializeField]
		private bool _isInteractable = true;

		[SerializeField]
		private BoolTarget _enabledState;

		[SerializeField]
		private BoolTarget _hoverState;

		[SerializeField]
		private BoolTarget _buttonDownState;

		[SerializeField]
		private PointerEventData.InputButton _clickButton = PointerEventData.InputButton.Left;

		/// <summary>
		/// To check if the mouse is currently over the button
		/// </summary>
		[NonSerialized]
		private bool _pointerIn = false;

		[NonSerialized]
		private bool _buttonDown = false;

		#region Callback
		private Action _onClick;
		private Action<bool> _onInteractableChange;
		#endregion
		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();
			_pointerIn = false;
			_buttonDown = false;

			// A disabled UnityEngine.UI.Button on the same object can only switch this component
			// off here; an interactable one leaves the serialized value as it is.
			if (TryGetComponent(out UnityEngine.UI.Button button))
			{
				if (!button.interactable)
				{
					_isInteractable = false;
				}
			}

			// Pushes the initial state to the BoolTargets so they match before any event arrives.
			CheckState();
		}
		protected override void OnEnable()
		{
			base.OnEnable();

			UIInteractable interactable = Interactable;

			interactable.OnInteractionChanged += Interactable_OnInteractionChanged;

			// The enable notification is sent only when the UIInteractable currently allows
			// interaction; otherwise listeners wait for the next OnInteractionChanged.
			if(interactable.AllowInteraction)
			{
				Interactable_OnInteractionChanged(true);
			}
		}
		protected override void OnDisable()
		{
			UIInteractable interactable = Interactable;

			// The false notification is sent while still subscribed, and then the pointer and
			// press flags are cleared so a re-enabled button does not start hovered or pressed.
			if(interactable.AllowInteraction)
			{
				Interactable_OnInteractionChanged(false);
			}

			interactable.OnInteractionChanged -= Interactable_OnInteractionChanged;

			_pointerIn = false;
			_buttonDown = false;
			base.OnDisable();
		}
		protected override void OnDestroy()
		{
			Interactable.OnInteractionChanged -= Interactable_OnInteractionChanged;
		}

		private UIInteractable _interactable;
        /// <summary>
        /// Cached after the first access, and a UIInteractable is added when GetComponent finds
        /// none.
        /// </summary>
        private UIInteractable Interactable => _interactable ??= GetComponent<UIInteractable>() ?? gameObject.AddComponent<UIInteractable>();
		#endregion
		#region Interface
		/// <summary>
		/// Requires both that the component is active and enabled and that the UIInteractable
		/// allows interaction; the _isInteractable flag is checked separately by callers.
		/// </summary>
		public bool AllowInterraction => IsActive() && Interactable.AllowInteraction;

		public bool IsInteractable
		{
			get => _isInteractable;
			set
			{
				if (_isInteractable == value)
				{
					return;
				}

				_isInteractable = value;

				// Re-enabling clears a press that may have stayed set while the button was not
				// interactable.
				if(value)
				{
					_buttonDown = false;
				}

				// The value is stored either way, but listeners and targets are updated only while
				// interaction is allowed.
				if(!AllowInterraction)
				{
					return;
				}

				_onInteractableChange?.Invoke(value);
				CheckState();
			}
		}
		//Permet de modifier le setup du boutton manuellement
		public void ListenClick(Action action, bool toggle)
		{
			if (toggle)
			{
				_onClick += action;
				return;
			}

			_onClick -= action;
		}

		public void RemoveAllListeners()
		{
			_onClick = null; 
		}
		#endregion
		#region Interface Mouse
		//OnHover appelé lorsque la souris rentre dans l'espace Ui lié au componsant
		public void OnPointerEnter(PointerEventData eventData)
		{
			_pointerIn = true;
			CheckState();
		}

		//OnHover appelé lorsque la souris ne rentre plus dans l'espace Ui lié au componsant
		public void OnPointerExit(PointerEventData eventData)
		{
			_pointerIn = false;
			CheckState();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// Presses of any mouse button other than _clickButton are ignored, so a right press
			// does not show the pressed state on a left-click button.
			if(eventData.button != _clickButton)
            {
				return;
            }

			_buttonDown = true;
			CheckState();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != _clickButton)
			{
				return;
			}
			_buttonDown = false;
			CheckState();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != _clickButton)
			{
				return;
			}

			// An event already consumed by another handler does not click again, and a successful
			// click consumes the event in turn.
			if (eventData.used)
			{
				return;
			}

			// All three checks must pass; with no listeners the event is left unused, so other
			// handlers can still act on it.
			if (IsInteractable && AllowInterraction && _onClick != null)
			{
				_onClick();
				eventData.Use();
			}

			CheckState();
		}
		#endregion
		#region Interface Navigation
		public void OnSubmit(BaseEventData eventData)
		{
			if (eventData.used)
			{
				return;
			}

			if (IsInteractable && AllowInterraction && _onClick != null)
			{
				_onClick();
				eventData.Use();
			}

			CheckState();
		}
		/// <summary>
		/// Submit down and up always consume the event and update the pressed state, even while the
		/// button is not interactable.
		/// </summary>
		public void OnSubmitDown(BaseEventData eventData)
		{
			eventData.Use();
			_buttonDown = true;
			CheckState();
		}

		public void OnSubmitUp(BaseEventData eventData)
		{
			eventData.Use();
			_buttonDown = false;
			CheckState();
		}
		#endregion
		#region Behaviour
		private void Interactable_OnInteractionChanged(bool allowInteraction)
		{
			// Example: if the UIInteractable reports true while this component is disabled,
			// allowInteraction becomes false and any hover is cleared.
			allowInteraction = allowInteraction && IsActive();
			_pointerIn &= allowInteraction;

			// With the component's own flag off, the button already counts as non-interactable, so
			// no notification or state refresh is sent.
			if (!_isInteractable)
			{
				return;
			}

			_onInteractableChange?.Invoke(allowInteraction);
			CheckState();
		}

		public void RegisterUpdateCallback(Action<bool> callback, bool toggle)
		{
			if (toggle)
			{
				_onInteractableChange += callback;
				return;
			}

			_onInteractableChange -= callback;
		}

		private void CheckState()
		{
			// The enabled target combines the component flag with AllowInterraction; the hover and
			// pressed targets mirror the raw flags without that check.
			_enabledState.SafeSetValue(IsInteractable && AllowInterraction);

			bool hoverState = _pointerIn;
			_hoverState.SafeSetValue(hoverState);

			_buttonDownState.SafeSetValue(_buttonDown);
		}

		#region Debug
		private void DebugInvokeCallback()
		{
			// Uses the same checks as a real click, but there is no event to consume.
			if (!IsInteractable || !AllowInterraction)
            {
				return;
            }

			_onClick?.Invoke();
		}
		#endregion
		#endregion
	}
}
