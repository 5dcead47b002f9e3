/*
 * Lets localized smart strings read Input System data: a selector chain walks from an input asset
 * to an action map, then to an action, and ends on one of four action properties (interactions,
 * device, valid, enabled) or on the action itself. The nested TryEvaluateSelector overloads each
 * resolve one level and call down to the next; SetResult then skips the selectors that were
 * consumed. Each action that is reached gets an InputActionTrigger added to the format cache.
 * These triggers raise value-changed events when the Input System reports a relevant change. All
 * triggers share one static flag, so a burst of changes within one input update is grouped into a
 * single persistent-variable update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.SmartFormat.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
	using Extensions;
	using GUI;
	using Tools.Inputs;

	/// <summary>
	/// Inspector descriptions decide which selector texts count as property names. The asset is the
	/// root used when the chain starts from a _selector match.
	/// </summary>
	[Serializable]
	public class LocalizationInputActionSource : ISource
	{
		#region fields and properties

		#region Inspector

		[SerializeField] private LocalizeVariableDescription _selector;
		[SerializeField] private LocalizeVariableDescription _device;
		[SerializeField] private LocalizeVariableDescription _interaction;
		[SerializeField] private LocalizeVariableDescription _validSelector;
		[SerializeField] private LocalizeVariableDescription _enabledSelector;

		[SerializeField] private InputActionAsset _inputs;
		#endregion Inspector

		#endregion fields and properties

		public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
		{
			object current = selectorInfo.CurrentValue;

			string selector = selectorInfo.SelectorText;
			int selectorIndex = selectorInfo.SelectorIndex;

			// The explicit selector text is tried first against whatever the current value already
			// is, for example an action produced by an earlier selector.
			if (!selector.IsNullOrEmpty() && TryEvaluateSelector(selectorInfo, selector, selectorIndex, current)) return true;

			// If the selector matches the _selector description, lookup restarts at _inputs using
			// the next selector. For example, with the chain key.Gameplay.Jump, "Gameplay" is
			// looked up in the asset.
			if (!_selector.Match(selectorInfo))
				return false;

			return TryGetSelector(selectorInfo, selectorIndex + 1, out selector) && TryEvaluateSelector(selectorInfo, selector, selectorIndex + 1, _inputs);
		}

		/// <summary>
		/// Only a FormatItem selector gives raw text; any other selector type, or empty text, makes
		/// this return false.
		/// </summary>
		private bool TryGetSelector(ISelectorInfo selectorInfo, int selectorIndex, out string selector)
		{
			selector = (selectorInfo.GetSelector(selectorIndex) as FormatItem)?.RawText;
			return !selector.IsNullOrEmpty();
		}
		
		private bool TryEvaluateSelector(ISelectorInfo selectorInfo, string selector, int selectorIndex, object current)
		{
			return current switch
			{
				InputActionMap map => TryEvaluateSelector(selectorInfo, selector, selectorIndex, map),
				InputActionAsset asset => TryEvaluateSelector(selectorInfo, selector, selectorIndex, asset),
				InputAction action => TryEvaluateSelector(selectorInfo, selector, selectorIndex, action),
				_ => false
			};
		}

		private bool TryEvaluateSelector(ISelectorInfo selectorInfo, string selector, int selectorIndex, InputActionAsset asset)
		{
			// Both lookups are done because the same text may name an action and also a map.
			InputAction action = asset.FindAction(selector, throwIfNotFound: false);
			InputActionMap map = asset.FindActionMap(selector, throwIfNotFound: false);

			// A missing map, or a map with no actions, falls straight back to the action lookup.
			if (map.IsNullOrEmpty())
			{
				if (action is null)
					return false;

				ListenInputAction(selectorInfo, action);
				SetResult(selectorInfo, selectorIndex, action);
				return true;
			}

			// The next selector is tried inside the map. If that fails, the asset-level action
			// with the same name is used instead, and the result stays at this index.
			if (TryGetSelector(selectorInfo, selectorIndex + 1, out selector) && TryEvaluateSelector(selectorInfo, selector, selectorIndex + 1, map)) return true;
			if (action is null) return false;

			ListenInputAction(selectorInfo, action);
			SetResult(selectorInfo, selectorIndex, action);
			return true;
		}
		
		private bool TryEvaluateSelector(ISelectorInfo selectorInfo, string selector, int selectorIndex, InputActionMap map)
		{
			var action = map.FindAction(selector, throwIfNotFound: false);
			if (action is null)
				return false;

			// The listener is added before going deeper, so the string is refreshed on action
			// changes even when a property of the action is what gets shown.
			ListenInputAction(selectorInfo, action);

			// If the next selector is not a known property, the action itself becomes the result
			// at this index.
			if (TryGetSelector(selectorInfo, selectorIndex + 1, out selector) && TryEvaluateSelector(selectorInfo, selector, selectorIndex + 1, action)) return true;

			SetResult(selectorInfo, selectorIndex, action);
			return true;
		}

		private bool TryEvaluateSelector(ISelectorInfo selectorInfo, string selector, int selectorIndex, InputAction inputAction)
		{
			if (_interaction.Match(selector))
			{
				// This defaults to the action's own interaction string. The effective interactions
				// of the binding for the current valid control replace it only when they are
				// non-empty.
				string interactions = inputAction.interactions;

				if (inputAction.SafeTryGetValidControl(out var control)
					&& inputAction.TryGetBindingForControl(control, out var binding, out _)
					&& !binding.effectiveInteractions.IsNullOrEmpty())
						interactions = binding.effectiveInteractions;

				SetResult(selectorInfo, selectorIndex, interactions);
				return true;
			}

			if (_device.Match(selector))
			{
				inputAction.SafeTryGetValidControl(out var control);
				// With no valid control, the result is null.
				SetResult(selectorInfo, selectorIndex, control?.device);
				return true;
			}

			if (_validSelector.Match(selector))
			{
				SetResult(selectorInfo, selectorIndex, inputAction.SafeHasAnyValidControl());
				return true;
			}

			if (_enabledSelector.Match(selector))
			{
				SetResult(selectorInfo, selectorIndex, inputAction.SafeIsEnabled());
				return true;
			}

 			// Unknown property text leaves the selector unresolved.
 			return false;
		}

		private void ListenInputAction(ISelectorInfo selectorInfo, InputAction inputAction)
		{
			// Without a format cache there is nowhere to attach a trigger, so nothing listens.
			if (inputAction is null
				|| !selectorInfo.TryGetCache(out FormatCache formatCache))
					return;

			// The action is checked by reference so that one cache never holds two triggers for
			// the same action.
			foreach (IVariableValueChanged variableTrigger in formatCache.VariableTriggers)
			{
				if (variableTrigger is LocalizationInputActionSource.InputActionTrigger trigger
					&& ReferenceEquals(trigger.Variable, inputAction))
						return;
			}

			var localizationTrigger = LocalizationInputActionSource.InputActionTrigger.Get(inputAction);

			formatCache.AddTrigger(localizationTrigger);
		}

		private void SetResult<T>(ISelectorInfo selectorInfo, int selectorIndex, T result)
		{
			// Advances past every selector from the current index up to selectorIndex. For
			// example, current index 1 and selectorIndex 3 skip two selectors, so the wrapped
			// result stands for the whole consumed chain.
			for (int i = selectorInfo.SelectorIndex; i < selectorIndex; ++i)
				selectorInfo.SkipNextSelector();

			selectorInfo.SetWrappedResult(result);
		}
		
		sealed class InputActionTrigger : PoolableLocalizationUpdateableTrigger<InputAction, InputActionTrigger>
		{
			private Action _onValidChangeCallback = null;
			private Action OnValidChangeCallback => _onValidChangeCallback ??= OnValidChange;

			protected override void RegisterVariable(InputAction input, bool toggle)
			{
				// The handler is always removed first, so enabling twice cannot subscribe it
				// twice.
				InputSystem.onActionChange -= InputSystemOnActionChange;
				if (toggle)
					InputSystem.onActionChange += InputSystemOnActionChange;

				InputSystemUtilities.ListenValid(OnValidChangeCallback, toggle);
			}
			void InputSystemOnActionChange(object actionOrMap, InputActionChange change)
			{
				// Check has change.
				switch (change)
				{
					// Ignore events that won't trigger an update.
					// Could send the infos along though.
					case InputActionChange.ActionStarted:
					case InputActionChange.ActionPerformed:
					case InputActionChange.ActionCanceled:
					// Input phase callbacks and pre-change notices are dropped. Only structural
					// changes, such as enable, disable or bound controls changed, refresh the
					// string.
					case InputActionChange.BoundControlsAboutToChange:
						return;
				}

				var action = Variable;

				switch (actionOrMap)
				{
					// Check that the modified action is our variable.
					case InputAction inputAction:
						if (ReferenceEquals(inputAction, action))
							CallOnChange(action);
						return;
					// Check that the parent map of the modified action is the same as the variable.
					case InputActionMap map:
						if (ReferenceEquals(map, action?.actionMap))
							CallOnChange(action);
						return;
					// Check that the modified collection contains our variable.
					case IInputActionCollection collection:
						if (collection.Contains(action))
							CallOnChange(action);
						return;
					// The modified object is an enumerable of actions (not an interface, only the leaf collections implement it in the code).
					case IEnumerable<InputAction> enumerable:
						if (enumerable.Contains(action))
							CallOnChange(action);
						return;
					default:
						return;
				}
			}
			
			void OnValidChange() => CallOnChangeOnce();

			void CallOnChange(InputAction action)
			{
				CallOnChangeOnce();
			}

			void CallOnChangeOnce()
			{
				// To not fire a variable changed each time an input is detected.
				if (!_registered)
				{
					// The first change after an update opens a PersistentVariablesSource batch and
					// schedules OnAfterUpdate to close it. Later changes in the same update only
					// call CallOnChange.
					InputSystemUtilities.DispatchAfterInputSystemUpdate(OnAfterUpdateCallback);
					PersistentVariablesSource.BeginUpdating();
					_registered = true;
				}

				CallOnChange();
			}
			
			/// <summary>
			/// This flag is static, so it is shared by every InputActionTrigger and opens at most
			/// one batch at a time.
			/// </summary>
			static bool _registered = false;

			static Action _onAfterUpdateCallback = null;
			static Action OnAfterUpdateCallback => _onAfterUpdateCallback ??= OnAfterUpdate;

			static void OnAfterUpdate()
			{
				_registered = false;
				PersistentVariablesSource.EndUpdating();
			}

			/// <summary>
			/// Triggers come from the pool; the caller only sets the action they watch.
			/// </summary>
			public static InputActionTrigger Get(InputAction input)
			{
				InputActionTrigger trigger = StaticPooler<InputActionTrigger>.Get();
				trigger.Variable = input;
				return trigger;
			}
		}
	}
}
