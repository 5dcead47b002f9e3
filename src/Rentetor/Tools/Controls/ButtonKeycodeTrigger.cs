/*
 * Shows a key name on a TextMeshPro label, using the configured KeyCodeValue unless
 * OverrideKeyCode has set a replacement.
 */
using System;
using TMPro;
using UnityEngine;
using Values;

namespace Rentetor.Tools.Controls
{
    public class ButtonKeycodeTrigger : KeycodeTrigger
    {
        [SerializeField]
        private KeyCodeValue _keyCode;
        [SerializeField]
        private TextMeshProUGUI _text;
        [NonSerialized]
        private KeyCode _overridenValue = 0;
        /// <summary>
        /// KeyCode.None (0) means no override, so OverrideKeyCode(KeyCode.None) falls back to the
        /// configured key.
        /// </summary>
        private KeyCode Key => _overridenValue == 0 ? _keyCode?.GetValue ?? 0 : _overridenValue;
        
        private void Awake()
        {
            SetText();
        }

        private void Update()
        {

        }

        public override void OverrideKeyCode(KeyCode key)
        {
            _overridenValue = key;
            SetText();
        }
        
        private void SetText()
        {
            if (!_text.IsNull())
            {
                var keyDisplayName = Key != 0 ? Key.ToString() : string.Empty;
                // Strips the prefix of number-row key names, so Alpha1 is shown as 1; with no key
                // the label is empty.
                keyDisplayName = keyDisplayName.Replace("Alpha", string.Empty);
                _text.text = keyDisplayName;
            }
        }
    }
}
