/*
 * Forwards the float to an Image through SafeSetMultiplier and declares
 * Image.pixelsPerUnitMultiplier as the property it drives.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetMultiplierImage : FloatTarget {
    #region Unity LifeCycle
#pragma warning restore 0108

    [SerializeField] private Image _image;
    
    protected override void UpdateTarget(float value) {
        _image.SafeSetMultiplier(value);
    }

    public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
        base.FillDrivenProperty(tracked);
        // The setter path is built from the Image member name, so renaming that member keeps the
        // path in step.
        tracked.Add((_image, UnityPropertyPaths.GetSetterPropertyPath(nameof(Image.pixelsPerUnitMultiplier))));
    }

    #endregion
}
}
