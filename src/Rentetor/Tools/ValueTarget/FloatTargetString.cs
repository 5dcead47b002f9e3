/*
 * Formats the float as a string, possibly localized, and pushes it to a StringTarget. The mode
 * depends on which fields are set: plain culture conversion, a smart format with the value as sole
 * argument, or a smart format with the value bound to a named variable.
 */
using System.Collections.Generic;
using Rentetor.Tools.Localization;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using static LocalizationExtensions;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetString : FloatTarget {
    #region Unity LifeCycle
#pragma warning restore 0108

    // Serialized Fields ---------------------------------------
    [SerializeField] private StringTarget      _target;
    [SerializeField] private string            _id;
    [SerializeField] private string            _format;
    /// <summary>
    /// Culture used for number conversion and formatting in every mode.
    /// </summary>
    [SerializeField] private ECultureProvider _culture = ECultureProvider.UICurrent;

    // Methods -------------------------------------------------
    protected override void UpdateTarget(float value) {
        // Without a format, the value is only converted with the selected culture.
        if (_format.IsNullOrEmpty()) {
            _target.SafeSetValue(value.ToCulture(_culture));
            return;
        }

        // With a format but no id, the float is passed as a positional argument.
        if (_id.IsNullOrEmpty()) {
            string t = _format.LFormatSmart(_culture.GetCulture(),  value);
            _target.SafeSetValue(t);
            return;
        }
        
        // The pooled dictionary is returned to its pool when the using block ends, so it must not
        // escape the block.
        using (PoolableDictionary<string, float>.Pool(out var vars)) {
            if (!_id.IsNullOrEmpty()) {
                // Binds the value under _id so the format can reference it by that name.
                vars.Add(_id, value);
            }
            string t = _format.LFormatSmart(_culture.GetCulture(), vars);
            _target.SafeSetValue(t);
        }
    }

    public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
        base.FillDrivenProperty(tracked);
        tracked.Add((_target, nameof(_valueRef)));
    }

    #endregion
}
}
