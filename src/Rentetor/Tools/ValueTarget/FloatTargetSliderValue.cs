/*
 * Pushes the float into a UI Slider's value, optionally without raising the slider's change event,
 * and declares Slider.value as the driven property.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetSliderValue : FloatTarget {
    #region Unity LifeCycle
#pragma warning restore 0108
    
    // Serialized Fields ---------------------------------------
    [SerializeField] private Slider _slider;
    [SerializeField] private bool   _withoutNotify;

    // Methods -------------------------------------------------
    protected override void UpdateTarget (float value) {
        if (_slider.IsNull()) {
            return;
        }
        // SetValueWithoutNotify skips the slider's onValueChanged listeners, while plain
        // assignment invokes them. Both go through the slider's own min/max clamping.
        if (_withoutNotify) {
            _slider.SetValueWithoutNotify(value);
        } else {
            _slider.value = value;
        }
    }

    public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
        base.FillDrivenProperty(tracked);
        // The same path is declared whether or not notification is suppressed.
        tracked.Add((_slider, UnityPropertyPaths.GetSetterPropertyPath(nameof(Slider.value))));
    }

    #endregion
}
}
