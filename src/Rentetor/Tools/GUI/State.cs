/*
 * Groups a list of conditions with a list of state components. While enabled, it listens to every
 * condition. On any change it tells its condition-change subscribers whether that condition is
 * true and all conditions pass; it never switches itself. Callers drive the components through
 * Init, Activate and Desactivate, and can subscribe to activation separately.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region State

	[AddComponentMenu("Rentetor/GUI/State")]
	public class State : MonoBehaviour
	{
		#region Properties

		[SerializeField]
		private List<StateCondition> _conditions = null;

		[SerializeField]
		private List<StateComponent> _components = null;

		private Action<bool> _onConditionChangeCallback;

		private Action<bool> _onConditionChange;

		private Action<bool> _onActivation;

		private Action<bool> OnConditionChangeCallback => _onConditionChangeCallback ??= OnConditionChange;

		#endregion

		private void OnEnable()
		{
			RegisterConditions(true);
		}

		private void OnDisable()
		{
			RegisterConditions(false);
		}

		public void Init()
		{
			for (int i = 0, length = _components?.Count ?? 0; i < length; i++)
				_components[i]?.OnStateInit();
		}

		public void Activate()
		{
			// Activation listeners hear true before the components switch on. Desactivate mirrors
			// this: it switches components off in reverse order and notifies listeners last.
			_onActivation?.Invoke(true);
			for (int i = 0, length = _components?.Count ?? 0; i < length; i++)
				_components[i]?.OnStateOn();
		}

		public void Desactivate()
		{
			for (int i = (_components?.Count ?? 0) - 1; i > -1; i--)
				_components[i]?.OnStateOff();

			_onActivation?.Invoke(false);
		}

		public bool CheckCondition()
		{
			return CheckConditions();
		}

		public void RegisterStateChange(Action<bool> callback, bool toggle)
		{
			if (toggle)
				_onActivation += callback;
			else
				_onActivation -= callback;
		}

		public void RegisterConditionChange(Action<bool> callback, bool toggle)
		{
			if (toggle)
				_onConditionChange += callback;
			else
				_onConditionChange -= callback;
		}

		private void RegisterConditions(bool toggle)
		{
			foreach (var condition in _conditions)
				condition.Register(OnConditionChangeCallback, toggle, this);
		}

		private void OnConditionChange(bool condition)
		{
			// A false change short-circuits without re-checking. A true change still re-checks
			// every condition, because one passing does not mean all pass.
			_onConditionChange?.Invoke(condition && CheckConditions());
		}

		private bool CheckConditions()
		{
			foreach (var condition in _conditions)
			{
				if (!condition.TryCheckCondition())
					return false;
			}

			return true;
		}

		private void FetchComponents()
		{
			GetComponentsInChildren(true, _components);
		}
	}
	#endregion
}
