/*
 * Scales the float by a fixed serialized ratio and forwards the product to another FloatTarget,
 * declaring that target's _valueRef as driven.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetRatio : FloatTarget {
    #region Unity LifeCycle
#pragma warning restore 0108
    
    // Serialized Fields ---------------------------------------
    [SerializeField] private FloatTarget _target;
    /// <summary>
    /// Defaults to 0, so the forwarded value is 0 until a ratio is set. For example, a ratio of 0.5
    /// turns 10 into 5.
    /// </summary>
    [SerializeField] private float       _ratio;
    
    // Methods -------------------------------------------------
    protected override void UpdateTarget (float value)
        => _target.SafeSetValue(value * _ratio);

    public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
        base.FillDrivenProperty(tracked);
        tracked.Add((_target, nameof(_valueRef)));
    }

    #endregion
}
}
