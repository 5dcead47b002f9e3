/*
 * Writes the float into a MaterialSetRange component's Value and declares a setter path built from
 * the Value member name as the driven property.
 */
using System.Collections.Generic;
using Rentetor.Tools.Graphics;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget {
    class FloatTargetRangeMaterial : FloatTarget {
// Serialized Fields ---------------------------------------
[SerializeField] private MaterialSetRange _target;
#pragma warning restore 0108

// Methods -------------------------------------------------

protected override void UpdateTarget (float value) {
    // Unity's null check skips the write when nothing is assigned or the component was destroyed.
    if (_target) {
        _target.Value = value;
    }
}

public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
    base.FillDrivenProperty(tracked);
    tracked.Add((_target, RentetorPropertyPaths.GetSetterPropertyPath(nameof(MaterialSetFloat.Value))));
}
}
}
