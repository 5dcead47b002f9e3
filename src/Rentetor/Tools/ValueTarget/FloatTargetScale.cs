/*
 * Sets a Transform's scale to a base vector multiplied by the float, either as localScale or
 * through SetLossyScale, and declares the matching scale property as driven.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetScale : FloatTarget {
#pragma warning restore 0108
    // Serialized Fields ---------------------------------------
    [SerializeField] private Transform _target;
    /// <summary>
    /// Per-axis base scale. With (1, 0.5, 1) and value 2, the result is (2, 1, 2). A value of 0
    /// collapses the transform.
    /// </summary>
    [SerializeField] private Vector3   _scale = Vector3.one;
    [SerializeField] private bool      _useLossyScale;

    // Methods -------------------------------------------------
    protected override void UpdateTarget (float value) {
        // Returns early when no Transform is assigned.
        if (_target.IsNull()) {
            return;
        }
        var scale = _scale * value;
        if (_useLossyScale) {
            _target.SetLossyScale(scale);
        } else {
            _target.localScale = scale;
        }
    }

    /// <summary>
    /// The declared property follows _useLossyScale so it names the same property UpdateTarget
    /// writes.
    /// </summary>
    public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
        base.FillDrivenProperty(tracked);
        if (_useLossyScale)
            tracked.Add((_target, RentetorPropertyPaths.GetSetterPropertyPath(nameof(Transform.lossyScale))));
        else
            tracked.Add((_target, RentetorPropertyPaths.GetSetterPropertyPath(nameof(Transform.localScale))));
    }
}
}
