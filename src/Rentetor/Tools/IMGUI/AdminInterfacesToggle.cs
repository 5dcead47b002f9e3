/*
 * Button that switches the shared BaseAdminInterface.ActiveDebug flag and shows its state as
 * "Debug cheats: Enabled" or "Disabled". The first instance to wake up sets the flag from its
 * serialized _initialValue. Later instances just display the flag's current value, so recreating
 * the button keeps the setting.
 */
using System;
using Rentetor.Tools.GUI;
using TMPro;
using UnityEngine;

namespace Rentetor.Tools.IMGUI
{
    [SafeInitializeOnLoad]
    public class AdminInterfacesToggle : MonoBehaviour
    {
        [SerializeField] private bool _initialValue;
        [SerializeField] private LButton _button;
        [SerializeField] private TextMeshProUGUI _text;
        /// <summary>
        /// Static, so only the first Awake across all instances applies _initialValue.
        /// </summary>
        private static bool Initialized {get; set;}
        private Action _onClick;
        /// <summary>
        /// Cached so that Awake and OnDestroy pass the same delegate instance when adding and
        /// removing the click listener.
        /// </summary>
        private Action OnClickAction => _onClick ??= OnClick;

        private void Awake()
        {
            Register(true);

            if (!Initialized)
            {
                bool initialized = _initialValue;
                Toggle(initialized);
                Initialized = true;
                return;
            }

            Toggle(BaseAdminInterface.ActiveDebug);
        }

        private void OnDestroy()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            _button.ListenClick(OnClickAction, toggle);
        }

        void OnClick()
        {
            Toggle(!BaseAdminInterface.ActiveDebug);
        }

        void Toggle(bool toggle)
        {
            BaseAdminInterface.ActiveDebug = toggle;
            _text.SafeSetText("Debug cheats: " + (toggle ? "Enabled" : "Disabled"));
        }
    }
}
