/*
 * Shows or hides every object in _gameObjects depending on whether any direct child of this
 * transform is active in the hierarchy, and rechecks on enable and whenever the children change.
 * With _activeState false the mapping flips, so the listed objects show only while no child is
 * active. Null or destroyed entries are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
	public class ActivateGameObjectIfChildren : MonoBehaviour
	{
		[SerializeField]
		private bool _activeState = true;

		[SerializeField]
		private List<GameObject> _gameObjects;

		protected void OnEnable()
		{
			Refresh();
		}

		private void OnTransformChildrenChanged()
		{
			Refresh();
		}

		private void Refresh()
		{
			if (HasActiveChildren())
			{
				Activate();
			}
			else
			{
				Deactivate();
			}
		}

		private void Activate()
		{
			SetActive(_activeState);
		}

		private void Deactivate()
		{
			SetActive(!_activeState);
		}

		private void SetActive(bool active)
		{
			foreach (var item in _gameObjects)
			{
				if (item)
				{
					item.SetActive(active);
				}
			}
		}

		private bool HasActiveChildren()
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i).gameObject.activeInHierarchy)
				{
					return true;
				}
			}

			return false;
		}
	}
}
