/*
 * Passes int values from a value target into a localized string variable, reusing one IntVariable
 * instance for every update, and reports that variable as a driven property.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
    internal class IntTargetLocalizeVariable : IntTarget
    {
        [SerializeField]
        private LocalizeStringVariable _variable;

        private IntVariable _persistentVariable;
        /// <summary>
        /// Cached on first use: this is the IntVariable that SafeGetVariable returns, or a new one
        /// when that call gives null.
        /// </summary>
        private IntVariable PersistentVariable => _persistentVariable ??=
            _variable.SafeGetVariable<IntVariable>() ?? new IntVariable();

        protected override void UpdateTarget(int value)
        {
            var variable = PersistentVariable;
            variable.Value = value;
            // The instance is handed back to the variable after every change, so a newly created
            // IntVariable also reaches it.
            _variable.SafeSetPersistentVariable(variable);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add(_variable.GetDrivenPropertySetVariable());
        }
    }
}
