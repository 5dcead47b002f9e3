/*
 * Places a popup relative to a previous rect by matching a pivot point on each, plus a scaled
 * offset, and can optionally check screen margins around both rects. TryGetValidStrategy runs the
 * checks and, on success, records itself as the context's current strategy; ApplyLayout later
 * recomputes the same rect and writes its position to the popup.
 */
namespace Rentetor.Tools.GUI.Popups.Layout;

using System;
using UnityEngine;

[Serializable]
public class RelativePivotLayoutStrategy : ILayoutStrategyGetter, ILayoutStrategy
{
    [SerializeField]
    [Tooltip("Verify if the previous has enough marging with the screen")]
    private bool _usePrevPadding;
    [SerializeField]
    private SRectOffset _prevPadding;
    [SerializeField]
    [Tooltip("Verify if popup has enough marging with the screen")]
    private bool _usePadding;
    [SerializeField]
    private SRectOffset _padding;
    [SerializeField]
    private Vector2 _previousPivot, _popupPivot;

    [SerializeField]
    private Vector2 _pivotOffset;

    public RelativePivotLayoutStrategy() : this(Vector2.zero, Vector2.zero, Vector2.zero, false, default, false, default) { }

    public RelativePivotLayoutStrategy(Vector2 previousPivot, Vector2 popupPivot, Vector2 pivotOffset, bool usePadding, SRectOffset padding, bool usePrevPadding, SRectOffset prevPadding)
    {
        _previousPivot = previousPivot;
        _popupPivot = popupPivot;
        _pivotOffset = pivotOffset;
        _usePadding = usePadding;
        _padding = padding;
        _usePrevPadding = usePrevPadding;
        _prevPadding = prevPadding;
    }

    /// <summary>
    /// Unit vector from the previous pivot to the popup pivot; pivots (1, 0.5) and (0, 0.5) give
    /// (-1, 0).
    /// </summary>
    public Vector2 Direction => (_popupPivot - _previousPivot).normalized;

    public Rect GetPopupRect(ILayoutContext context, Rect prevRect, Rect popupRect)
    {
        return this.GetPopupRect(context, prevRect, popupRect, out _);
    }

    public Rect GetPopupRect(ILayoutContext context, Rect prevRect, Rect popupRect, out bool isValid)
    {
        var scale = context.GetScale();
        var targetOffset = this._pivotOffset * scale;

        // Example: previous pivot (1, 0.5), popup pivot (0, 0.5) and offset (10, 0) at scale 2 put
        // the popup's left-middle point 20 units right of the previous rect's right-middle point.
        Vector2 targetPos = prevRect.GetPositionByPivot(_previousPivot) + targetOffset;
        popupRect = popupRect.SetPositionByPivot(_popupPivot, targetPos);

        isValid = true;
        if (!_usePadding)
            return popupRect;

        var padding = _padding.Scale(scale);
        // IsValidWithPadding scales the padding itself, so the unscaled field is passed here; the
        // scaled copy only shrinks the constraints.
        isValid = this.IsValidWithPadding(context, popupRect, _padding);
        if (!isValid && context.TryGetConstraintRect(out var constraints))
        {
            constraints = constraints.Remove(padding);
            // The rect is moved inside the constraints, but isValid stays false.
            popupRect = popupRect.MoveIn(constraints);
        }

        return popupRect;
    }
    public bool TryGetValidStrategy(ILayoutContext context)
    {
        var prevRect = context.GetPreviousRect();
        if(_usePrevPadding && !IsValidWithPadding(context, prevRect, _prevPadding))
            return false;

        var popupRect = context.Popup.GetRect();
        popupRect = this.GetPopupRect(context, prevRect, popupRect, out var isValid);

        if (!isValid)
            return false;

        if (_usePadding && !IsValidWithPadding(context, popupRect, _padding))
            return false;

        // Recorded so that the layout is applied through this strategy later.
        context.CurrentStrategy = this;
        return true;
    }

    public void ApplyLayout(ILayoutContext context)
    {
        var prevRect = context.GetPreviousRect();
        var popupRect = context.Popup.GetRect();
        popupRect = this.GetPopupRect(context, prevRect, popupRect);
        // The popup is positioned by the rect's min corner.
        context.Popup.SetAnchoredPosition(popupRect.min, Vector2.zero);
    }

    private bool IsValidWithPadding(ILayoutContext context, Rect rect, SRectOffset padding)
    {
        var toCheck = rect.Add(padding.Scale(context.GetScale()));
        return context.IsValid(toCheck);
    }
}
