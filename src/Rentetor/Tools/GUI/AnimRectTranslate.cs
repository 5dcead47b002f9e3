/*
 * Moves a RectTransform at _offsetSpeed and, once it fully leaves a constraint rect, shifts it to
 * the opposite side so it loops. The constraint is _loopRect, or the parent when _loopRect is
 * unset; with neither, the rect moves without wrapping. Only the anchored position is driven, from
 * OnEnable until OnDisable. Frames are skipped while the renderer culls itself as fully
 * transparent.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using NaughtyAttributes;

namespace Rentetor.Tools.GUI {
    [RequireComponent(typeof(RectTransform))]
    public class AnimRectTranslate : MonoBehaviour {
        [SerializeField]
        private RectTransform _loopRect;

        [SerializeField]
        private Vector2 _offsetSpeed;

        [SerializeField]
        private bool _ignoreIfCulled = true;

        private const DrivenTransformProperties DriverProperties =
            DrivenTransformProperties.AnchoredPosition;

        private DrivenRectTransformTracker _drivenRect;

        [NonSerialized]
        private RectTransform _rect;
        [NonSerialized]
        private CanvasRenderer _renderer;
        private RectTransform Rect => _rect ??= GetComponent<RectTransform>();
        private CanvasRenderer Renderer => _renderer ??=
            GetComponent<CanvasRenderer>();

        private void OnEnable() {

            _drivenRect.Clear();

            var rect = Rect;

            _drivenRect.Add(this, rect, DriverProperties);
        }

        private void Update() {
            if(_ignoreIfCulled && Renderer.IsNotNull() && Renderer.cullTransparentMesh && Renderer.GetInheritedAlpha() < 0.0001f) {
                return;
            }
            
            var rect = Rect;

            var rectRef = rect.GetWorldRect();
            var pivot = rect.pivot;

            // The move is applied to the world rect, so _offsetSpeed is in world units per second.
            var move = Time.deltaTime * _offsetSpeed;

            rectRef.position += move;

            if(!TryGetRectConstraint(out var constraint)) {
                rect.position = rectRef.GetPositionByPivot(pivot);
                return;
            }

            // Wrapping starts only once the rect is entirely outside. Example: with a constraint
            // spanning x 0..100, a 20-wide rect at x -21 has xMax -1; it shifts by 120 to x 99 and
            // comes back in at the right edge.
            if(rectRef.xMax < constraint.xMin) {
                rectRef.x += constraint.width + rectRef.width;
            } else if(rectRef.xMin > constraint.xMax) {
                rectRef.x -= constraint.width + rectRef.width;
            }

            if(rectRef.yMax < constraint.yMin) {
                rectRef.y += constraint.height + rectRef.height;
            } else if(rectRef.yMin > constraint.yMax) {
                rectRef.y -= constraint.height + rectRef.height;
            }

            rect.position = rectRef.GetPositionByPivot(pivot);
        }

        private void OnDisable() {
            Clear();
        }
        private void OnValueChanged() {
            if(!isActiveAndEnabled) {
                return;
            }

            OnEnable();
        }

        private void Clear() {
            _drivenRect.Clear();
        }

        private bool TryGetRectConstraint(out Rect constraint) {
            if(_loopRect.IsNull()) {
                // An object with no parent gets a default rect and false, so Update applies the
                // move without wrapping.
                constraint = transform.parent.IsNotNull() ? transform.parent.GetWorldRect() : default;
                return transform.parent.IsNotNull();
            }
            constraint = _loopRect.GetWorldRect();
            return true;
        }
    }
}
