/*
 * Assigns each incoming texture to a RawImage. It can optionally keep the image enabled only while
 * the texture is non-null, and it reports a property path of the image as driven.
 */
using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    using static UnityPropertyPaths;

    // update the RawImage when the texture is updated
    public class TextureTargetRawImage : TextureTarget
    {
        // reference to the image we will update
        [SerializeField] private RawImage _image;
        // serialize variable

        [SerializeField] private bool _disableImageIfNullSprite;

        // skinning variable
        private DrivenRectTransformTracker _tracker;

        private Canvas Canvas { get; set; }

        protected override void UpdateTarget(Texture value)
        {
            // hasSprite here means the incoming texture is non-null.
            bool hasSprite = value.IsNotNull();

            if (_disableImageIfNullSprite)
            {
                // With the flag on, a null texture hides the image and a non-null one shows it
                // again.
                _image.SafeSetEnabled(hasSprite);
            }

            // The texture is assigned even when null, so the image never keeps the previous
            // texture.
            _image.SafeSetTexture(value);
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add((_image, GetSetterPropertyPath(nameof(Image.sprite))));
        }
    }
}
