/*
 * On Awake, keeps or removes the listed GameObjects based on serialized platform flags. Only the
 * editor and standalone flags feed the decision, and Awake always evaluates the non-editor case,
 * so the result equals _activeInStandalone. Rejected objects are destroyed when _destroyGameObject
 * is set and are deactivated otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
	public class PlatformActivation : MonoBehaviour
	{
		public const bool IsEditor = false;
		public const bool IsStandalone = true;
		public const bool IsXboxOne = false;
		public const bool IsPS4 = false;
		public const bool IsSwitch = false;

		[SerializeField]
		private bool _activeInEditor;
		[SerializeField]
		private bool _activeInStandalone;
		[SerializeField]
		private bool _activeInXbox;
		[SerializeField]
		private bool _activeInPS4;
		[SerializeField]
		private bool _activeInSwitch;

		[SerializeField]
		private List<GameObject> _activeGameObjects;
		[SerializeField]
		private bool _destroyGameObject;

		private void Awake()
		{
			bool active = GetActive(false);
			Activate(active);
		}

		private void Activate(bool activate)
		{
			foreach (var activeGameObject in _activeGameObjects)
			{
				if (activate)
				{
					activeGameObject.SetActive(true);
				}
				else if (_destroyGameObject)
				{
					Destroy(activeGameObject);
				}
				else
				{
					activeGameObject.SetActive(false);
				}
			}
		}

		private bool GetActive(bool isEditor)
		{
			// In the editor case both flags must be true. In the other case the editor term
			// becomes true, and the standalone flag alone decides.
			return (isEditor ? _activeInEditor : true) && _activeInStandalone;
		}

		private bool ActiveInEditor => GetActive(true);

		private bool ActiveInBuild => GetActive(false);
	}
}
