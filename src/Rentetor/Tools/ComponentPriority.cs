/*
 * Competes in the shared PriorityList with a serialized priority, and winning or losing enables or
 * disables one behaviour. If that behaviour is unassigned, it only logs a warning.
 */
using UnityEngine;

namespace Rentetor.Tools
{
	public class ComponentPriority : PriorityActivation
	{
		[SerializeField]
		private int _priority;

		[SerializeField]
		private Behaviour _activeComponent;

		public override int Priority => _priority;

		protected override void SetActive(bool active)
		{
			if (_activeComponent == null)
			{
				Debug.LogWarning($"<color=red>_active component is not assigned</color>", this);
				return;
			}

			_activeComponent.enabled = active;
		}
	}
}
