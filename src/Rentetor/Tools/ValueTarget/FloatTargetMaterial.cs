/*
 * Writes the float into a MaterialSetFloat component's Value and declares that setter as the
 * driven property.
 */
using System.Collections.Generic;
using Rentetor.Tools.Graphics;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget {
    class FloatTargetMaterial : FloatTarget {
// Serialized Fields ---------------------------------------
[SerializeField] private MaterialSetFloat _target;
#pragma warning restore 0108

// Methods -------------------------------------------------

protected override void UpdateTarget (float value) {
    // Unity's null check skips the write when no component is assigned or it has been destroyed.
    if (_target) {
        _target.Value = value;
    }
}

public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
    base.FillDrivenProperty(tracked);
    // The path is built from MaterialSetFloat's Value member name.
    tracked.Add((_target, RentetorPropertyPaths.GetSetterPropertyPath(nameof(MaterialSetFloat.Value))));
}
}
}
