/*
 * Fans one float out to a list of other FloatTargets, forwarding the same value to each entry and
 * reporting each entry's _valueRef as a driven property.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetList : FloatTarget {
#pragma warning restore 0108
    // Serialized Fields ---------------------------------------
    [SerializeField] private List<FloatTarget> _targets;

    // Methods -------------------------------------------------
    protected override void UpdateTarget (float value) {
        // A null or empty list is a no-op. Each entry receives the value through SafeSetValue.
        if (!_targets.IsNullOrEmpty()) {
            foreach (var target in _targets) {
                target.SafeSetValue(value);
            }
        }
    }

    public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
        base.FillDrivenProperty(tracked);
        if (_targets.IsNullOrEmpty())      return;
        foreach (var target in _targets) {
            // Each entry is recorded as the pair of that target and its _valueRef field name.
            tracked.Add((target, nameof(_valueRef)));
        }
    }
}
}
