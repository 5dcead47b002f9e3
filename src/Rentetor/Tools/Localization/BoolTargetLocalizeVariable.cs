/*
 * Writes a bool into a localization BoolVariable that belongs to a LocalizeStringVariable, so
 * smart strings using that variable can react to the bool.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.Localization
{
    internal class BoolTargetLocalizeVariable : BoolTarget
    {
        [SerializeField]
        private LocalizeStringVariable _variable;
        private UnityEngine.Localization.SmartFormat.PersistentVariables.BoolVariable _persistentVariable;

        private UnityEngine.Localization.SmartFormat.PersistentVariables.BoolVariable PersistentVariable =>
            _persistentVariable ??= _variable.SafeGetVariable<UnityEngine.Localization.SmartFormat.PersistentVariables.BoolVariable>() ?? new ();
        
        protected override void UpdateTarget(bool value)
        {
            var variable = PersistentVariable;
            variable.Value = value;
            // Pushes the variable back after each change so the LocalizeStringVariable holds this
            // instance.
            _variable.SafeSetPersistentVariable(variable);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            // Adds the variable's set-variable property to the tracked driven properties.
            tracked.Add(_variable.GetDrivenPropertySetVariable());
        }
    }
}
