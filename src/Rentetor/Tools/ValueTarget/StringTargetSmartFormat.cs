/*
 * Passes an incoming string through a smart-format pattern before forwarding it to another string
 * target. With no pattern, the string is forwarded unchanged.
 */
using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    public class StringTargetSmartFormat : StringTarget
    {
        [SerializeField] private StringTarget _target = null;
        [SerializeField] private string _id;
        [SerializeField] private string _format = null;

        protected override void UpdateTarget(string value)
        {
            if (_format.IsNullOrEmpty())
            {
                _target.SafeSetValue(value);
                return;
            }

            // The pooled dictionary is returned when the using block ends.
            using (PoolableDictionary<string, string>.Pool(out var model))
            {
                // With an id, the value is exposed to the format under that key. Example: id
                // "count" and value "3" give a model of {count: "3"}. Without an id, the model
                // stays empty.
                if (_id.IsNullOrEmpty() == false) model.Add(_id, value);

                string res = Localization.LocalizationUtilities.LFormatSmart(_format, model);
                _target.SafeSetValue(res);
            }
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            // The forwarded-to target's value reference is declared driven.
            tracked.Add((_target, nameof(_valueRef)));
        }
    }
}
