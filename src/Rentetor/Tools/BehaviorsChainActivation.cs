/*
 * Copies this component's enabled state onto a list of behaviours: OnEnable sets them to
 * _activeState, and OnDisable sets them to its inverse. Null entries are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
	public class BehaviorsChainActivation : MonoBehaviour
	{
		[SerializeField]
		private bool _activeState = true;

		[SerializeField]
		private List<Behaviour> _behaviours;

		/// <summary>
		/// Awake runs even when this component starts disabled, so the targets start in the off
		/// state until OnEnable runs.
		/// </summary>
		private void Awake()
		{
			Deactivate();
		}

		protected void OnEnable()
		{
			Activate();
		}

		protected void OnDisable()
		{
			Deactivate();
		}

		private void Activate()
		{
			SetEnabled(_activeState);
		}

		private void Deactivate()
		{
			SetEnabled(!_activeState);
		}

		private void SetEnabled(bool enabled)
		{
			foreach (var item in _behaviours)
			{
				if (item)
				{
					item.enabled = enabled;
				}
			}
		}
	}
}
