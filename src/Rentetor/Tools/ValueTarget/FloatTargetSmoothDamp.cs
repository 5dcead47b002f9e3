/*
 * Eases another FloatTarget toward this component's value instead of setting it at once.
 * UpdateTarget only decides whether to snap or to wake the component. Update or FixedUpdate,
 * chosen by the smoothing flags, then steps the target with a SmoothDamp-style step carrying
 * _velocity between frames. Once within _precision the target snaps and the component disables
 * itself until a new value arrives. Outside play mode the target is set directly.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Sirenix.OdinInspector;
using UnityEngine;
using Values;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetSmoothDamp : FloatTarget {
#pragma warning restore 0108
    // Serialized Fields ---------------------------------------
    [SerializeField] private SmoothDampValueRef _smooth;
    /// <summary>
    /// Absolute distance below which the target snaps and easing stops. It defaults to 0.01.
    /// </summary>
    [SerializeField] private FloatValueRef _precision = new (0.01f);
    [SerializeField] private FloatTarget _target;

    // Runtime -------------------------------------------------
    private float _velocity;
    
    // Methods -------------------------------------------------
    private float TargetValue => _target.SafeGetValue();

    protected override void OnBeforeOnDisable() {
        // On disable, the target jumps to the final value and velocity resets, so a transition
        // never stays half done.
        base.OnBeforeOnDisable();
        _velocity = 0;
        _target.SafeSetValue(GetValue());
    }

    private void Update () {
        var smooth = _smooth.SafeGetOrDefault();
        // Update handles only non-FixedTime smoothing and FixedUpdate only FixedTime, so exactly
        // one of them steps each frame.
        if (smooth.Flags.HasFlag(EDeltaTime.FixedTime)) {
            return;
        }

        UpdateValue(smooth);
    }

    private void UpdateValue (SSmoothDamp smooth) {
        float value = _target.SafeGetValue();
        float t = GetValue();
        // In edit mode there is no easing, and the target takes the value directly.
        if (!SafeEditorUtility.IsPlayingOrWillChangePlaymode) {
            _target.SafeSetValue(t);
            return;
        }

        // Within the precision window, or when the object is inactive, the target snaps and the
        // component disables itself, still listening so the next change wakes it.
        if (!gameObject.IsActiveAndEnabled() || Mathf.Abs(t - value) < _precision) {
            enabled   = false;
            // The shared value stays registered after self-disabling, so the next value change
            // still reaches UpdateTarget.
            RegisterSharedValue(true);
            _velocity = 0;
            _target.SafeSetValue(t);
            return;
        }
        // Writes only if the stepped value differs from the target's current one.
        _target.SafeSetValueIfChange(smooth.Step(value, t, ref _velocity));
    }

    private void FixedUpdate () {
        var smooth = _smooth.SafeGetOrDefault();
        if (!smooth.Flags.HasFlag(EDeltaTime.FixedTime)) {
            return;
        }
        UpdateValue(smooth);
    }

    /// <summary>
    /// Reports active even while disabled, which is the normal state between transitions.
    /// </summary>
    public override bool IsActive() => true;

    /// <summary>
    /// With precision 0.01, a current target of 0.995 and a new value of 1, the gap is 0.005, so
    /// the target snaps and the component stays off. A larger gap re-enables it so the update loop
    /// takes over.
    /// </summary>
    protected override void UpdateTarget(float target) {
        float v = _target.SafeGetValue();
        if (!SafeEditorUtility.IsPlayingOrWillChangePlaymode) {
            _target.SafeSetValue(target);
        } else if (Mathf.Abs(target - v) < _precision) {
            enabled = false;
            RegisterSharedValue(true);
            _velocity = 0f;
            _target.SafeSetValue(target);
        } else {
            enabled = true;
        }
    }


    public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
        base.FillDrivenProperty(tracked);
        tracked.Add((_target, nameof(_valueRef)));
    }
}
}
