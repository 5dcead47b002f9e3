/*
 * Passes string values from a value target to the localized variable's SetStyle, skipping the call
 * when no variable is assigned, and reports the variable as a driven property.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Localization
{
    internal class StringTargetFormatLocalizeVariable : StringTarget
    {
        [SerializeField]
        private LocalizeStringVariable _variable;

        protected override void UpdateTarget(string value)
        {
            if (_variable.IsNotNull()) _variable.SetStyle(value);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add(_variable.GetDrivenPropertySetVariable());
        }
    }
}
