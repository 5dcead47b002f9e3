/*
 * Follows the same UIInteractable-driven Activate/Deactivate pattern as CanvasGroupPriority. Here
 * SetActive toggles a Behaviour's enabled flag and a GameObject's active state.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[RequireComponent(typeof(UIInteractable))]
	public class InteractablePriority : PriorityComponent
	{
		[SerializeField] private int _priority;
		[SerializeField] private Behaviour _target;
		[SerializeField] private GameObject _targetGameObject;

		[HideInInspector, SerializeField] private UIInteractable _interactable;

		public override int Priority => _priority;

		private UIInteractable Interactable => _interactable ?? (_interactable = GetComponent<UIInteractable>());

		private void Awake()
		{
			// Starts deactivated, so the targets stay off until OnEnable applies the real
			// interaction state.
			Interactable_OnInteractionChanged(false);
		}

		private void OnEnable()
		{
			var interactable = Interactable;
			interactable.OnInteractionChanged += Interactable_OnInteractionChanged;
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
			// Both targets are optional. Unity's bool conversion skips any that are unassigned or
			// destroyed, so either or both can be left empty.
			if (_target)
				_target.enabled = active;
			if (_targetGameObject)
				_targetGameObject.SetActive(active);
		}
	}
}
