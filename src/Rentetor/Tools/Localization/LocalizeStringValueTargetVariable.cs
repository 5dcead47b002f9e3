/*
 * Localized-string target that also passes each handler it is given to a LocalizeStringVariable,
 * so the string can be nested as an argument inside other localized strings.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.Localization
{
    internal class LocalizeStringValueTargetVariable : LocalizeStringValueTarget
    {
        [SerializeField]
        private LocalizeStringVariable _variable;

        public override void SetValue(LocalizedStringHandler value)
        {
            base.SetValue(value);
            // Passes the handler on after the base has stored it.
            _variable.SetValue(value);
        }

        /// <summary>
        /// No direct text output; the string reaches consumers through the variable.
        /// </summary>
        protected override void ApplyString(string value)
        {
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add(_variable.GetDrivenPropertySetVariable());
        }
    }
}
