/*
 * Links an int target to a TMP input field in both directions. An incoming int is sent to _target
 * and written into the field as text. Submitting the field, or ending an edit, parses the text and
 * sends it to _target. With _avoidLoopOverflow, both directions use the set-if-change call instead
 * of a plain set.
 */
using TMPro;
using UnityEngine;
using Rentetor.Tools.PropertyDriver;
using UnityEngine.Events;


namespace Rentetor.Tools.ValueTarget
{
	public class IntTargetInput : IntTarget
	{
		[SerializeField] private bool _avoidLoopOverflow = true;

		[SerializeField] private IntTarget _target;

		[SerializeField] private TMP_InputField _inputField;
		private UnityAction<string> _onInputFieldSubmitCallback;
		private UnityAction<string> OnInputFieldSubmitCallback => _onInputFieldSubmitCallback ??= OnInputFieldSubmit;

		private TMP_InputField _registered;
        
        protected override void OnAfterOnEnable()
		{
			base.OnAfterOnEnable();
			
			Register(true);
		}
		protected override void OnBeforeOnDisable()
		{
			// Listeners are removed before the base disable runs, which is the reverse of the
			// enable order.
			Register(false);
			base.OnBeforeOnDisable();
		}
		
		protected override void UpdateTarget(int value)
		{
            if(_avoidLoopOverflow)
			    _target.SafeSetValueIfChange(value);
            else
                _target.SafeSetValue(value);
			_inputField.text = value.ToString();
		}

		private void Register(bool toggle)
		{
			// If a different field was registered earlier, its submit and end-edit listeners are
			// removed first, so only the current field stays subscribed.
			if (_inputField != _registered)
			{
				_registered.ListenSubmit(OnInputFieldSubmitCallback, false);
				_registered.ListenEndEdit(OnInputFieldSubmitCallback, false);
				_registered = null;
			}

			if (toggle)
				_registered = _inputField;
			
			// The field gets the same cached callback for both end-edit and submit, so either
			// event sends the value.
			_inputField.ListenEndEdit(OnInputFieldSubmitCallback, toggle);
			_inputField.ListenSubmit(OnInputFieldSubmitCallback, toggle);
		}
		private void OnInputFieldChange()
		{
			if(isActiveAndEnabled)
				Register(true);
		}
		private void OnInputFieldSubmit(string input)
		{
			// Text that does not parse as an int is ignored, so "" or "12a" leaves the target
			// untouched.
			if(!int.TryParse(input, out int value))
				return;
            if(_avoidLoopOverflow)
                _target.SafeSetValueIfChange(value);
            else
                _target.SafeSetValue(value);
		}
	}
}
