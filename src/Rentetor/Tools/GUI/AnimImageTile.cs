/*
 * Scrolls a tiled Image without end by driving its own RectTransform. The rect is stretched over
 * its parent and made one tile larger, then its anchored position drifts at _offsetSpeed and wraps
 * by one tile. Tile size comes from the sprite's pixel size and the Image's pixels-per-unit
 * values. OnEnable takes control of the rect and places it at the start offset; OnDisable releases
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

using NaughtyAttributes;

namespace Rentetor.Tools.GUI {
    [RequireComponent(typeof(RectTransform))]
    public class AnimImageTile : MonoBehaviour {

        [SerializeField]
        private Image _image;

        [SerializeField]
        private Vector2 _offsetTile;

        [SerializeField]
        private Vector2 _offsetSpeed;

        [SerializeField]
        private bool _ignoreIfCulled = true;

        private const DrivenTransformProperties DriverProperties =
            DrivenTransformProperties.All;

        private DrivenRectTransformTracker _drivenRect;

        private RectTransform _rect;

        private RectTransform Rect => _rect ??= GetComponent<RectTransform>();

        private void OnEnable() {

            // Clearing first keeps a second OnEnable call, such as the one from OnValueChanged,
            // from adding the same drive again.
            _drivenRect.Clear();

            var rect = Rect;

            _drivenRect.Add(this, rect, DriverProperties);
            rect.ResetLocalRectWithParent();
            rect.anchoredPosition = GetTileUnitSize() * _offsetTile;
        }

        private void Update() {
            if(_ignoreIfCulled && _image.canvasRenderer.cullTransparentMesh && _image.canvasRenderer.GetInheritedAlpha() < 0.0001f) {
                return;
            }
            var rect = Rect;
            // Stretched anchors, a top-right pivot and a one-tile sizeDelta make the rect one tile
            // larger than its parent, overhanging to the left and bottom.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.pivot = Vector2.one;
            rect.sizeDelta = GetTileUnitSize();

            var move = Time.deltaTime * _offsetSpeed;
            var pos = rect.anchoredPosition;

            var size = rect.sizeDelta;

            pos += move;
            // Example with a 64-unit tile: pos.x 63 plus a move of 2 gives 65, which is above 64
            // and becomes 1; at most one tile is added or removed per axis each frame.
            if(pos.x < 0) {
                pos.x += size.x;
            } else if(pos.x > size.x) {
                pos.x -= size.x;
            }
            if(pos.y < 0) {
                pos.y += size.y;
            } else if(pos.y > size.y) {
                pos.y -= size.y;
            }

            rect.anchoredPosition = pos;
        }

        private void OnDisable() {
            _drivenRect.Clear();
        }

        private Vector2 GetTileUnitSize() {
            if(_image.IsNull() || _image.sprite.IsNull()) {
                return Vector2.zero;
            }

            // Example: a 128-pixel sprite with a product of 2 gives a 64-unit tile; a missing
            // image or sprite, or a product of zero or less, gives a zero tile.
            float pixelPerUnit = _image.pixelsPerUnitMultiplier * _image.pixelsPerUnit;

            if(pixelPerUnit <= 0) {
                return default;
            }

            return _image.sprite.rect.size / pixelPerUnit;
        }

        private void OnValueChanged() {
            if(!isActiveAndEnabled) {
                return;
            }

            OnEnable();
        }
    }
}
