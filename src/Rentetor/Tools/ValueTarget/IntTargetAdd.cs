/*
 * Adds an IntValueRef amount to the incoming int and forwards the sum to another IntTarget.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.ValueTarget {
public class IntTargetAdd : IntTarget {
#pragma warning restore 0108
    // Serialized Fields ---------------------------------------
    [SerializeField] private IntTarget _target;
    [SerializeField] private IntValueRef    _add;

    // Methods -------------------------------------------------
    protected override void UpdateTarget (int value) {
        // The addend is read on every update. For example, a value of 3 with _add 2 forwards 5.
        _target.SafeSetValue(value + _add.SafeGetOrDefault());
    }
}
}
