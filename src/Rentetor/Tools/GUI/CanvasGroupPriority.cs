/*
 * Turns a CanvasGroup's interactable flag on and off from the sibling UIInteractable's state.
 * Interaction changes call the PriorityComponent base's Activate or Deactivate. SetActive is the
 * override through which the group's flag is written.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[RequireComponent(typeof(UIInteractable))]
	public class CanvasGroupPriority : PriorityComponent
	{
		[SerializeField] private int _priority;
		[SerializeField] private CanvasGroup _target;

		[HideInInspector, SerializeField] private UIInteractable _interactable;

		private UIInteractable Interactable => _interactable ?? (_interactable = GetComponent<UIInteractable>());

		public override int Priority => _priority;

		private void Awake()
		{
			// Starts deactivated, so the group stays non-interactable until OnEnable reads the
			// real state.
			Interactable_OnInteractionChanged(false);
		}

		private void OnEnable()
		{
			var interactable = Interactable;
			interactable.OnInteractionChanged += Interactable_OnInteractionChanged;
			// Syncs with the current state right away, because the event fires only on a change.
			Interactable_OnInteractionChanged(interactable.AllowInteraction);
		}

		private void OnDisable()
		{
			Interactable.OnInteractionChanged -= Interactable_OnInteractionChanged;
			Interactable_OnInteractionChanged(false);
		}

		private void Interactable_OnInteractionChanged(bool allowInteraction)
		{
			if (allowInteraction)
				Activate();
			else
				Deactivate();
		}

		protected override void SetActive(bool active)
		{
			// Requires _target to be assigned in the Inspector.
			_target.interactable = active;
		}
	}
}
