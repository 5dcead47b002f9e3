/*
 * Swaps the localized string of a LocalizeStringValueTarget when a state component turns on or
 * off. The initial state uses the off settings.
 */
using Rentetor.Tools.GUI;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.Localization;

namespace Rentetor.Tools.Localization
{
    [AddComponentMenu("Rentetor/GUI/StateComponent/StateLocalizedStringSwap")]
    internal class StateLocalizedStringSwap : StateComponent
    {
        [SerializeField]
        private LocalizeStringValueTarget _target;
        [SerializeField]
        private LocalizedStringHandler _textOn;
        [SerializeField]
        private bool _applyOn = true;
        [SerializeField]
        private bool _applyOff;
        [SerializeField]
        private LocalizedStringHandler _textOff;

    
        /// <summary>
        /// Example: with _applyOff false, init and off do nothing and the target keeps whatever
        /// string it already had.
        /// </summary>
        protected override void StateInit() => ApplyValue(_applyOff, _textOff);

        protected override void StateOn() => ApplyValue(_applyOn, _textOn);

        protected override void StateOff() => ApplyValue(_applyOff, _textOff);
    
        private void ApplyValue(bool apply, LocalizedStringHandler handler)
        {
            if (apply == false)
                return;

            // Assigns the handler as the target's value, so the target's SetValue runs and
            // re-subscribes it.
            _target.SafeSetValue(handler);
        }
    }
}
