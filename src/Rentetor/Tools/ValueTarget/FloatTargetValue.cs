/*
 * Writes the float into a FloatValue through SafeSet, with nothing declared as driven.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetValue : FloatTarget {
    #region Unity LifeCycle
#pragma warning restore 0108

    [SerializeField] private FloatValue _target;

    protected override void UpdateTarget(float value) {
        _target.SafeSet(value);
    }

    #endregion
}
}
