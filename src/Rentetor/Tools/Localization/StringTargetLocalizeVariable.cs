/*
 * Passes string values from a value target into a localized string variable, reusing one
 * StringVariable instance for every update, and reports that variable as a driven property.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
    internal class StringTargetLocalizeVariable : StringTarget
    {
        [SerializeField]
        private LocalizeStringVariable _variable;

        private StringVariable _persistentVariable;
        /// <summary>
        /// Cached on first use: this is the StringVariable that SafeGetVariable returns, or a new
        /// one when that call gives null.
        /// </summary>
        private StringVariable PersistentVariable => _persistentVariable ??=
            _variable.SafeGetVariable<StringVariable>() ?? new StringVariable();

        protected override void UpdateTarget(string value)
        {
            var variable = PersistentVariable;
            variable.Value = value;
            // The instance is handed back to the variable after every change, so a newly created
            // StringVariable also reaches it.
            _variable.SafeSetPersistentVariable(variable);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add(_variable.GetDrivenPropertySetVariable());
        }
    }
}
