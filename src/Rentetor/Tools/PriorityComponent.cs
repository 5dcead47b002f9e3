/*
 * Lets several components compete through a shared PriorityList, so that only the one holding the
 * list's Active slot is switched on. Activate registers a change callback, adds itself and runs
 * Checkstate. Deactivate unregisters, releases Active if it holds it, leaves the list and switches
 * off. Changes raised by the list call Checkstate again on each registered component.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools
{
	public abstract class PriorityComponent : MonoBehaviour
	{
		[SerializeField]
		protected PriorityList _priorityList;

		private Action _onListValueChangeCallback;

		public abstract int Priority { get; }

		protected abstract void SetActive(bool active);

		private Action OnListValueChangeCallback =>
			_onListValueChangeCallback ?? (_onListValueChangeCallback = OnListValueChange);

		protected void Activate()
		{
			_priorityList.Register(this, OnListValueChangeCallback, true);
			_priorityList.Add(this);
			Checkstate();
		}

		protected void Deactivate()
		{
			_priorityList.Register(this, OnListValueChangeCallback, false);

			// Release
			if (_priorityList.Active == this)
			{
				_priorityList.Active = null;
			}

			_priorityList.Remove(this);
			SetActive(false);
		}

		private void OnListValueChange()
		{
			Checkstate();
		}

		protected void Checkstate()
		{
			PriorityComponent current = _priorityList.Active;

			// Only a strictly higher priority makes this component yield. With equal priorities,
			// whichever finds Active empty first takes it, and the others stay off.
			foreach (var entry in _priorityList.GetValue)
			{
				// look for entry with higher priority
				if (entry != this && entry.Priority > Priority)
				{
					// release current if current is this
					if (current == this)
					{
						_priorityList.Active = null;
					}

					SetActive(false);
					return;
				}
			}

			// there is no current, the highest priority
			if (current == null)
			{
				_priorityList.Active = this;
				SetActive(true);
				return;
			}

			// Another entry already holds Active. If that entry ranks lower, its own Checkstate
			// releases Active to null, and the change notification brings this component back here
			// to claim it.
			if (current != this)
			{
				SetActive(false);
			}
		}
	}
}
