/*
 * Places a popup against an extra rect near its hover rect. The hover rect is moved out of the
 * extra rect along the configured Direction and back in, and the resulting target is handed to a
 * RelativePivotLayoutStrategyAsset to get the popup rect. The same computation runs in
 * TryGetValidStrategy to accept or reject, and again in ApplyLayout to place the popup.
 */
using Values;

using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    [AddComponentMenu("Rentetor/GUI/Popups/ExtraRectPopupStrategy")]
    internal class ExtraRectPopupStrategy : MonoBehaviour, ILayoutStrategy, ILayoutStrategyGetter, INextLayoutStrategyGetter
    {
        [SerializeField]
        private bool _forceInConstraint = true;

        [SerializeField]
        private RectTransformValueRef _hoverRect;
        [SerializeField]
        private RectTransformValueRef _extraRect;

        [SerializeField]
        private RelativePivotLayoutStrategyAsset _strategy;

        [SerializeField]
        private LayoutStrategyBase _nextStrategies;

        /// <summary>
        /// Rejects when _extraRect resolves to null, even though the placement itself would fall
        /// back to the hover rect.
        /// </summary>
        public bool TryGetValidStrategy(ILayoutContext context)
        {
            if (_extraRect.SafeGetOrDefault().IsNull() || !TryGetPopupRect(context, out _, out _))
                return false;

            context.CurrentStrategy = this;
            return true;
        }

        public bool TryGetValidNextStrategy(ILayoutContext context)
            => _nextStrategies.IsNotNull() && _nextStrategies.TryGetValidStrategy(context);
        
        public void ApplyLayout(ILayoutContext context)
        {
            TryGetPopupRect(context, out IPopupLayoutElement popup, out Rect popupRect);
            popup.SetAnchoredPosition(popupRect.min, Vector2.zero);
        }

        /// <summary>
        /// The hover rect defaults to this object's RectTransform and the extra rect defaults to
        /// the hover rect. A rect the pivot asset marks invalid rejects the strategy unless
        /// _forceInConstraint is set; in that case it is moved into the constraint when one exists
        /// and kept as is otherwise.
        /// </summary>
        private bool TryGetPopupRect(ILayoutContext context, out IPopupLayoutElement popup, out Rect popupRect)
        {
            RectTransform hoverRect = _hoverRect.SafeGetNotNullOrDefault(transform as RectTransform);
            Rect hoverRectRect = hoverRect.GetWorldRect();
            Rect extraRect = _extraRect.SafeGetNotNullOrDefault(hoverRect).GetWorldRect();
            RelativePivotLayoutStrategyAsset strategy = _strategy;
            Rect targetRect = hoverRectRect.MoveOut(extraRect, strategy.Direction).MoveIn(extraRect);
            popup = context.Popup;
            popupRect = popup.GetRect();
            popupRect = strategy.GetPopupRect(context, targetRect, popupRect, out bool isValid);

            if (!isValid)
            {
                if (!_forceInConstraint)
                    return false;

                if (context.TryGetConstraintRect(out Rect constraintRect))
                    popupRect = popupRect.MoveIn(constraintRect);
            }

            return true;
        }
    }
}
