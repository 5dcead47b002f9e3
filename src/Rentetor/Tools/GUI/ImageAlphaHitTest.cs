/*
 * Keeps an Image's alpha hit-test threshold equal to the serialized value, so the Image can reject
 * raycasts on pixels below that alpha. The threshold is pushed on enable and again on each raycast
 * filter query. The filter itself accepts every location and leaves the alpha test to the Image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
    public class ImageAlphaHitTest : UIBehaviour, ICanvasRaycastFilter
    {
        [SerializeField] private Image _image;
        [SerializeField, Range(0F, 1F)] private float _alphaHitTestMinimumThreshold;

        /// <summary>
        /// Refreshing here lets a threshold changed at runtime take effect on the next raycast.
        /// </summary>
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            UpdateAlphaHit();
            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateAlphaHit();
        }

        private void UpdateAlphaHit()
        {
            if (_image.IsNull())
            {
                return;
            }
            // Skips the write when the Image already has this threshold.
            if (_image.alphaHitTestMinimumThreshold == _alphaHitTestMinimumThreshold)
            {
                return;
            }
            _image.alphaHitTestMinimumThreshold = _alphaHitTestMinimumThreshold;
        }

        /// <summary>
        /// Alpha hit testing reads texture pixels, so a sprite whose texture is not readable fails
        /// this check; a missing image or sprite passes.
        /// </summary>
        private bool ValidateSprite(Image image)
        {
            if (image.IsNull())
            {
                return true;
            }
            Sprite sprite = image.sprite;
            if (sprite.IsNull())
            {
                return true;
            }
            return sprite.texture.isReadable;
        }
    }
}
