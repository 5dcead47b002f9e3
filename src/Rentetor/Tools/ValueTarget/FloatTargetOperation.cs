/*
 * Combines the incoming float with a second operand read from a FloatTargetGetter using the chosen
 * EFloatOperation, then forwards the result to another FloatTarget. The getter is registered
 * alongside the base registration so that a change of the second operand can re-run the
 * computation.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetOperation : FloatTarget {
    #region Unity LifeCycle

    [SerializeField] private EFloatOperation   _operation;
    [SerializeField] private FloatTargetGetter _value;
    [SerializeField] private FloatTarget       _target;

    /// <summary>
    /// Whatever getter is currently registered, passed by ref so SafeRegister can swap or drop it.
    /// </summary>
    private FloatTargetGetter _registered;

    /// <summary>
    /// Operations whose code has magnitude above 1 take the second operand. For example, Add (2)
    /// and Log (-4) show it, while Identity, Invert and Null (1, -1, 0) do not.
    /// </summary>
    private bool ShowValue => Mathf.Abs((int)_operation) > 1;

#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
    #endregion
    //----------------------------------------------------------
    #region Custom Methods

    protected override void AdditionalRegister(bool toggle) {
        base.AdditionalRegister(toggle);
        Register(toggle);
    }

    /// <summary>
    /// The second operand is fetched on every update, even for operations that ignore it.
    /// </summary>
    protected override void UpdateTarget(float value) => _target.SafeSetValue(Compute(value, _value.SafeGetValue()));

    public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
        base.FillDrivenProperty(tracked);
        tracked.Add(_target.GetDrivenPropertySetValue());
    }

    /// <summary>
    /// Division by zero yields 0 instead of infinity: Invert of 0 gives 0, and Divide of 6 by 0
    /// gives 0. Log uses other as its base, so Log of 8 with other 2 gives 3. Any unlisted code
    /// passes the value through.
    /// </summary>
    private float Compute(float value, float other) => _operation switch {
        EFloatOperation.Identity => value,
        EFloatOperation.Invert => value != 0f ? 1f / value : 0f,
        EFloatOperation.Null => 0f,
        EFloatOperation.Add => value + other,
        EFloatOperation.Minus => value - other,
        EFloatOperation.Multiply => value * other,
        EFloatOperation.Divide => other != 0f ? value / other : 0f,
        EFloatOperation.Pow => Mathf.Pow(value, other),
        EFloatOperation.Log => Mathf.Log(value, other),
        _ => value
    };

    private void Register (bool toggle) {
        _value.SafeRegister(ref _registered, this, OnTValueChangedCallback, toggle);
    }

    private void OnGetterChange () {
        // Re-registers only if the component may execute and is active, then recomputes with the
        // current input.
        Register((this.SafeCanExecute()) && isActiveAndEnabled);
        OnValueChanged();
    }

    #endregion

    /// <summary>
    /// Codes pair each operation with its inverse under opposite signs (Add/Minus, Multiply/Divide,
    /// Pow/Log, Identity/Invert), with Null at 0. ShowValue depends on these magnitudes.
    /// </summary>
    public enum EFloatOperation {
        Identity = 1,
        Invert = -1,
        Null = 0,
        Add = 2,
        Minus = -2,
        Multiply = 3,
        Divide = -3,
        Pow = 4,
        Log = -4,
    }
}
}
