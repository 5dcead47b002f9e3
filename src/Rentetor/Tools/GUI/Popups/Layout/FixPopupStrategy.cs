/*
 * Pins a popup to a fixed target RectTransform, placing the popup rect at the target's world
 * position according to the target's pivot and optionally pushing it back inside the context's
 * constraint.
 */
using Values;

using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    [AddComponentMenu("Rentetor/GUI/Popups/FixPopupStrategy")]
    internal class FixPopupStrategy : MonoBehaviour, ILayoutStrategy, ILayoutStrategyGetter, INextLayoutStrategyGetter
    {
        [SerializeField]
        private bool _forceInConstraint = true;

        [SerializeField]
        private RectTransformValueRef _popupTargetRect;
        [SerializeField]
        private LayoutStrategyBase _nextStrategies;

        /// <summary>
        /// Accepts whenever the target resolves, without checking the constraint; ApplyLayout
        /// handles any overflow.
        /// </summary>
        public bool TryGetValidStrategy(ILayoutContext context)
        {
            if (_popupTargetRect.SafeGetOrDefault().IsNull())
                return false;

            context.CurrentStrategy = this;
            return true;
        }

        public bool TryGetValidNextStrategy(ILayoutContext context)
            => _nextStrategies.IsNotNull() && _nextStrategies.TryGetValidStrategy(context);
        
        public void ApplyLayout(ILayoutContext context)
        {
            IPopupLayoutElement popup = context.Popup;
            Rect popupRect = popup.GetRect();
            RectTransform rectTransform = _popupTargetRect.SafeGetOrDefault();
            popupRect = popupRect.SetPositionByPivot(rectTransform.pivot, rectTransform.position);

            if (_forceInConstraint && !context.IsValid(popupRect) && context.TryGetConstraintRect(out Rect constraintRect))
                popupRect = popupRect.MoveIn(constraintRect);

            // The position is given by the rect's min corner with a zero pivot, matching
            // ExtraRectPopupStrategy.
            popup.SetAnchoredPosition(popupRect.min, Vector2.zero);
        }
    }
}
