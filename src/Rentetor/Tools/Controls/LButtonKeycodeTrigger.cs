/*
 * Shows a key name on a TextMeshPro label, using the configured KeyCodeValue unless
 * OverrideKeyCode has set a replacement, and keeps a reference to an LButton.
 */
using System;
using Rentetor.Tools.GUI;
using TMPro;
using UnityEngine;
using Values;

namespace Rentetor.Tools.Controls
{
    public class LButtonKeycodeTrigger : KeycodeTrigger
    {
        [SerializeField]
        private LButton _button;
        [SerializeField]
        private KeyCodeValue _keyCode;
        [SerializeField]
        private TextMeshProUGUI _text;
        [NonSerialized]
        private KeyCode _overridenValue = 0;
        /// <summary>
        /// Zero is KeyCode.None and means no override; with neither value set, the label becomes
        /// empty.
        /// </summary>
        private KeyCode Key => _overridenValue == 0 ? _keyCode?.GetValue ?? 0 : _overridenValue;
        
        private void Awake()
        {
            SetText();
        }

        private void Update()
        {
            if (_button.IsInteractable && _button.AllowInterraction)
            {
            }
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
                // Drops the Alpha prefix of number-row key names, so Alpha3 is shown as 3.
                keyDisplayName = keyDisplayName.Replace("Alpha", string.Empty);
                _text.text = keyDisplayName;
            }
        }
    }
}
