/*
 * Keeps a target GameObject active only while the sibling UIInteractable allows interaction. It
 * follows the interactable's change event while enabled and forces the target off in Awake and
 * OnDisable.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	[RequireComponent(typeof(UIInteractable))]
	public class ActivateWhenInteractable : MonoBehaviour
	{
		[HideInInspector, SerializeField] private UIInteractable _interactable;
		[SerializeField] private GameObject _target;

		/// <summary>
		/// Gets the required sibling once and caches it in the hidden serialized field.
		/// </summary>
		private UIInteractable Interactable => _interactable ?? (_interactable = GetComponent<UIInteractable>());

		private void Awake()
		{
			Interactable_OnInteractionChanged(false);
		}

		private void OnEnable()
		{
			var interactable = Interactable;
			interactable.OnInteractionChanged += Interactable_OnInteractionChanged;
			// Applies the current state straight away, because the event fires only when the value
			// changes.
			Interactable_OnInteractionChanged(interactable.AllowInteraction);
		}

		private void OnDisable()
		{
			Interactable.OnInteractionChanged -= Interactable_OnInteractionChanged;
			Interactable_OnInteractionChanged(false);
		}

		private void Interactable_OnInteractionChanged(bool allowInteraction)
		{
			_target?.SetActive(allowInteraction);
		}
	}
}
