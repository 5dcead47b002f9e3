/*
 * Places each popup in screen space next to the rect it was opened from, on the side given by
 * _preferredDirection plus padding. It then shifts the popup back inside the container, or inside
 * the whole screen when no container is set. AddPopup lets the popup settle for two frames,
 * computes the position once, waits two more frames and fades the popup in. PlacePopup fills the
 * shared corner arrays, then PrevRefPos and NewPos compute a center; on overflow,
 * ClampPositionToBorders runs, followed by CheckMousePosition, which moves the popup off the
 * pointer when it can.
 */
using System.Collections;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.Inputs;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    public class PopupsLayout : PopupsLayoutBase
    {
        [SerializeField]
        private RectTransform _container;
        [SerializeField]
        private Vector2 _preferredDirection = Vector2.right;
        [SerializeField]
        private Vector2 _padding;
        [SerializeField]
        private float _mouseSafeGuardRectFactor = 1.2f;
        [SerializeField]
        private float _mouseSafeGuardPositionOffset = 15;
        [SerializeField]
        private InputActionValueRef _uiPoint;

        /// <summary>
        /// Screen corners in the order bottom-left, top-left, top-right, bottom-right, as the
        /// fallback in PlacePopup shows; every helper below reads them, so PlacePopup must fill
        /// both arrays first.
        /// </summary>
        private Vector3[] _prevCorners;
        private Vector3[] _containerCorners;

        private Vector3[] PrevCorners =>
            _prevCorners ??= new Vector3[4];

        private Vector3[] ContainerCorners =>
            _containerCorners ??= new Vector3[4];

        public override IEnumerator AddPopup(RectTransform prev, IPopupLayoutElement popup)
        {
            // Wait 2 frames for the popup to be positioned and have a final rect
            yield return null;
            yield return null;
            
            PlacePopup(prev, popup);
            
            // Wait 2 frames to update the world position
            yield return null;
            yield return null;

            yield return popup.Fade(true);
        }

        public override IEnumerator RemovePopup(IPopupLayoutElement popup)
        {
            // Removal only fades out; no placement state is kept per popup.
            return popup.Fade(false);
        }

        private void PlacePopup(RectTransform prev, IPopupLayoutElement popup)
        {
            // Get screen corners of both rect 

            if (_container != null)
                _container.GetScreenCorners(ContainerCorners);
            
            else
            {
                // Without a container, the whole screen from (0, 0) to (Screen.width,
                // Screen.height) is the boundary.
                ContainerCorners[0] = Vector3.zero;
                ContainerCorners[1] = Vector3.up * Screen.height;
                ContainerCorners[2] = Vector3.right * Screen.width + Vector3.up * Screen.height;
                ContainerCorners[3] = Vector3.right * Screen.width;
            }

            prev.GetScreenCorners(PrevCorners);

            Rect popupRect = popup.GetRect();
            Vector2 newPos = NewPos(popupRect);

            // newPos is the popup's center, hence the centered pivot.
            popup.SetAnchoredPosition(newPos, new Vector2(0.5F, 0.5F));
        }

        /// <summary>
        /// Picks the prev's right edge when the direction points right and its left edge otherwise,
        /// and its top edge unless the direction points down.
        /// </summary>
        private Vector2 PrevRefPos()
        {
            float posX = _preferredDirection.x > 0 ? PrevCorners[2].x : PrevCorners[0].x;
            float posY = _preferredDirection.y >= 0 ? PrevCorners[2].y : PrevCorners[0].y;

            return new Vector2(posX, posY);
        }

        private Vector2 NewPos(Rect popupRect)
        {
            // Compute anchored pos of the popup.
            // The prev refPos give us kind of an origin. We apply the desired translation and then apply the padding
            Vector2 prevRefPos = PrevRefPos();
            
            // With _preferredDirection (1, 0), padding (10, 0), a 50x40 popup and a prev whose
            // right edge is 100 and top is 300: x = 100 + 35 = 135 and y = 300 - 20 = 280. The
            // popup then spans 110..160 by 260..300, 10 to the right of prev with the tops
            // aligned. A direction y of 1 puts the popup's bottom padding.y above prev's top; a
            // direction y of -1 puts its top padding.y below prev's bottom.
            float x = prevRefPos.x + (_padding.x + popupRect.width / 2) * _preferredDirection.x;
            float y = _preferredDirection.y < 0
                ? prevRefPos.y + (_padding.y + popupRect.height / 2) * _preferredDirection.y
                : prevRefPos.y - popupRect.height / 2 + (_padding.y + popupRect.height) * _preferredDirection.y;

            Vector2 newPos = new(x, y);

            if (Overflow(popupRect, x, y, out Vector2 directionThatOverflowed))
            {
                newPos = ClampPositionToBorders(popupRect, x, y);
                newPos = CheckMousePosition(popupRect, newPos, directionThatOverflowed);
            }

            return newPos;
        }

        /// <summary>
        /// Shifts the center just enough to bring an overflowing edge back to the container; when
        /// the popup is wider or taller than the container, the left or bottom edge wins. Example:
        /// container left 0, x 20 and width 60 give a left edge of -10, so x becomes 30.
        /// </summary>
        private Vector2 ClampPositionToBorders(Rect popupRect, float x, float y)
        {
            if(x - popupRect.width / 2 < ContainerCorners[0].x)
            {
                float diffX = ContainerCorners[0].x - (x - popupRect.width / 2);
                x += diffX;
            }

            else if (x + popupRect.width / 2 > ContainerCorners[3].x)
            {
                float diffX = ContainerCorners[3].x - (x + popupRect.width / 2);
                x += diffX;
            }

            if (y - popupRect.height / 2 < ContainerCorners[0].y)
            {
                float diffY = ContainerCorners[0].y - (y - popupRect.height / 2);
                y += diffY;
            }

            else if (y + popupRect.height / 2 > ContainerCorners[1].y)
            {
                float diffY = ContainerCorners[1].y - (y + popupRect.height / 2);
                y += diffY;
            }

            return new Vector2(x, y);
        }

        /// <summary>
        /// Tests left, right, bottom, then top against the container and reports only the first
        /// side that overflows; x and y are the popup's center.
        /// </summary>
        private bool Overflow(Rect popupRect, float x, float y, out Vector2 directionThatOverflowed)
        {
            directionThatOverflowed = default;

            if (x - popupRect.width / 2 < ContainerCorners[0].x)
            {
                directionThatOverflowed = Vector2.left;
                return true;
            }

            if (x + popupRect.width / 2 > ContainerCorners[3].x)
            {
                directionThatOverflowed = Vector2.right;
                return true;
            }

            if (y - popupRect.height / 2 < ContainerCorners[0].y)
            {
                directionThatOverflowed = Vector2.down;
                return true;
            }

            if (y + popupRect.height / 2 > ContainerCorners[1].y)
            {
                directionThatOverflowed = Vector2.up;
                return true;
            }
            
            if (x - popupRect.width / 2 < ContainerCorners[0].x || x + popupRect.width / 2 > ContainerCorners[3].x
                || y - popupRect.height / 2 < ContainerCorners[0].y || y + popupRect.height / 2 > ContainerCorners[1].y)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a guard rect _mouseSafeGuardRectFactor times the popup size around the clamped
        /// position; if the pointer can't be read or lies outside it, the position stays. Only for
        /// left or right overflow does it try moving the popup vertically; in every other case the
        /// position comes back unchanged.
        /// </summary>
        private Vector2 CheckMousePosition(Rect popupRect, Vector2 position, Vector2 overflowDirection)
        {
            Rect mouseSafeGuardRect = popupRect.SetSize(popupRect.size * _mouseSafeGuardRectFactor);
            mouseSafeGuardRect = mouseSafeGuardRect.SetCenter(position);

            if (!_uiPoint.SafeTryReadValue(out Vector2 mousePos) || !mouseSafeGuardRect.Contains(mousePos, true))
                return position;

            Rect popupRectAtPos = popupRect.SetCenter(position);

            Vector2 offset = new();

            if (overflowDirection == Vector2.right || overflowDirection == Vector2.left)
            {
                // Place the popupRect at position with the same X but the mouse Y position + offset
                float offsetY = mousePos.y - (popupRectAtPos.position.y + popupRectAtPos.height + _mouseSafeGuardPositionOffset);

                if (!Overflow(popupRectAtPos, popupRectAtPos.center.x, popupRectAtPos.center.y + offsetY, out _))
                    return position.AddY(offsetY);   // We found a position that doesn't overflow and doesn't overlap the mouse

                // Second try: the popup's bottom edge goes _mouseSafeGuardPositionOffset above the
                // pointer.
                offsetY = mousePos.y - popupRectAtPos.position.y + _mouseSafeGuardPositionOffset;    

                if (!Overflow(popupRectAtPos, popupRectAtPos.center.x, popupRectAtPos.center.y + offsetY, out _))
                    return position.AddY(offsetY);  // Same here
            }
            
            return position + offset;
        }
    }
}
