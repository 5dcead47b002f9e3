/*
 * Turns one float into padding, size and position offsets on a RectTransform, as chosen by a flag
 * set. Each update starts from zero offsets, so the float sets absolute values rather than
 * accumulating. Only the sizeDelta and anchoredPosition axes touched by the flags are written. The
 * tracker is cleared and re-filled on every update so the inspector lock matches the current
 * flags, and it is cleared on disable to release the rect.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetRectTransform : FloatTarget {
#pragma warning restore 0108
    /// <summary>
    /// Composite members Padding and Size combine several single bits. The position bits start at
    /// 8, leaving bits 6 and 7 unused.
    /// </summary>
    [Flags]
    private enum TargetFlag {
        None = 0,
        PaddingLeft = 1,
        PaddingRight = 1<<1,
        PaddingTop = 1<<2,
        PaddingBottom = 1<<3,
        Padding = PaddingLeft | PaddingRight | PaddingTop | PaddingBottom,
        SizeHorizontal = 1<<4,
        SizeVertical = 1<<5,
        Size = SizeHorizontal | SizeVertical,
        PositionX = 1<<8,
        PositionY = 1<<9,
        PositionZ = 1<<10,
    }
    
    // Serialized Fields ---------------------------------------
    [SerializeField] private RectTransform _rect;
    [SerializeField] private TargetFlag _targetFlag;
    
    private DrivenRectTransformTracker _tracker;

    // Methods -------------------------------------------------
    protected override void OnAfterOnEnable() {
        base.OnAfterOnEnable();
    }

    protected override void OnBeforeOnDisable() {
        // Clears the lock before the base disable runs, so the rect becomes editable again while
        // this component is off.
        _tracker.Clear();
        base.OnBeforeOnDisable();
    }

    protected override void UpdateTarget (float value) {
        _tracker.Clear();
        // With no flags or no rect, the lock stays cleared and nothing is written.
        if (_targetFlag == TargetFlag.None || _rect == null)
            return;
        var pivot = _rect.pivot;
        var size = Vector2.zero;
        var pos = Vector3.zero;
        if (_targetFlag.HasFlag(TargetFlag.PositionX))
            pos += Vector3.right * value;
        if (_targetFlag.HasFlag(TargetFlag.PositionY))
            pos += Vector3.up * value;
        if (_targetFlag.HasFlag(TargetFlag.PositionZ))
            pos += Vector3.forward * value;
        // Padding shrinks the axis and shifts the position by the pivot-weighted share so the
        // opposite edge stays put. With pivot.x 0.5 and value 10, size.x becomes -10 and pos.x +5,
        // so the right edge is unchanged.
        if (_targetFlag.HasFlag(TargetFlag.PaddingLeft)) {
            size.x -= value;
            pos -= Vector3.left * (value * (1 - pivot.x));
        }
        // Moves pos.x by -value times pivot.x, so with pivot 0.5 and value 10 the rect shifts left
        // 5 and its left edge stays fixed.
        if (_targetFlag.HasFlag(TargetFlag.PaddingRight)) {
            size.x -= value;
            pos -= Vector3.right * (value * pivot.x);
        }
        if (_targetFlag.HasFlag(TargetFlag.PaddingTop)) {
            size.y -= value;
            pos -= Vector3.up * (value * pivot.y);
        }
        // Vector3.down flips the sign, so bottom padding raises pos.y by value times (1 -
        // pivot.y).
        if (_targetFlag.HasFlag(TargetFlag.PaddingBottom)) {
            size.y -= value;
            pos -= Vector3.down * (value * (1 - pivot.y));
        }
        if (_targetFlag.HasFlag(TargetFlag.SizeHorizontal))
            size.x += value;
        if (_targetFlag.HasFlag(TargetFlag.SizeVertical))
            size.y += value;

        // The lock is taken before writing, and only the axes GetDriven selects are assigned.
        // Contributions on the same axis add up: PositionX plus PaddingLeft at pivot 0 and value
        // 10 gives pos.x 20.
        var driven = GetDriven(_targetFlag);
        _tracker.Add(this, _rect, driven);
        if (driven.HasFlag(DrivenTransformProperties.SizeDeltaX))
            _rect.sizeDelta                = _rect.sizeDelta.SetX(size.x);
        if (driven.HasFlag(DrivenTransformProperties.SizeDeltaY))
            _rect.sizeDelta                = _rect.sizeDelta.SetY(size.y);
        if (driven.HasFlag(DrivenTransformProperties.AnchoredPositionX))
            _rect.anchoredPosition         = _rect.anchoredPosition3D.SetX(pos.x);
        // Assigning the 3D vector to the 2D anchoredPosition keeps only its x and y.
        if (driven.HasFlag(DrivenTransformProperties.AnchoredPositionY))
            _rect.anchoredPosition         = _rect.anchoredPosition3D.SetY(pos.y);
        if (driven.HasFlag(DrivenTransformProperties.AnchoredPositionZ))
            _rect.anchoredPosition3D       = _rect.anchoredPosition3D.SetZ(pos.z);
        // Asks the layout system to rebuild after the rect changes.
        _rect.SafeRequestRebuildLayout();
    }

    /// <summary>
    /// On each axis, any padding flag drives both sizeDelta and anchoredPosition. Without padding,
    /// PositionX/Y and SizeHorizontal/Vertical each drive only their own property. Z is driven only
    /// by PositionZ.
    /// </summary>
    private DrivenTransformProperties GetDriven (TargetFlag target) {
        var t = DrivenTransformProperties.None;
        if (target.HasFlag(TargetFlag.PaddingLeft) || target.HasFlag(TargetFlag.PaddingRight)) {
            t |= DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.AnchoredPositionX;
        } else {
            if (target.HasFlag(TargetFlag.PositionX))
                t |= DrivenTransformProperties.AnchoredPositionX;
            if (target.HasFlag(TargetFlag.SizeHorizontal)) 
                t |= DrivenTransformProperties.SizeDeltaX;
        }
        if (target.HasFlag(TargetFlag.PaddingTop) || target.HasFlag(TargetFlag.PaddingBottom)) {
            t |= DrivenTransformProperties.SizeDeltaY | DrivenTransformProperties.AnchoredPositionY;
        }  else {
            if (target.HasFlag(TargetFlag.PositionY))
                t |= DrivenTransformProperties.AnchoredPositionY;
            if (target.HasFlag(TargetFlag.SizeVertical))
                t |= DrivenTransformProperties.SizeDeltaY;
        }
        if (target.HasFlag(TargetFlag.PositionZ))
            t |= DrivenTransformProperties.AnchoredPositionZ;
        return t;
    }
}
}
