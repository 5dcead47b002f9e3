/*
 * Pushes a sprite into a UI Image and can then reshape rects around it. It can resize the image to
 * the sprite's native size scaled by a ratio, copy the sprite pivot, anchor one rect on the
 * sprite's pivot point, and fit another rect to the sprite's border. UpdateTarget assigns the
 * sprite and calls SetControlRect, which does the sizing and then has SetDrivenProperties register
 * every touched RectTransform property with a DrivenRectTransformTracker so they show as driven.
 * UpdateCanvas reads pixels-per-unit from an enabled parent CanvasScaler and reruns the rect work
 * only when that value changes. As an ILayoutElement it also reports the image's layout sizes,
 * scaled by the same ratio.
 */
using Rentetor.Tools.Localization;
using Rentetor.Tools.PropertyDriver;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;
    using static UnityPropertyPaths;

    public class SpriteTargetImage : SpriteTarget, ILayoutElement
    {
        /// <summary>
        /// Multiplier applied to the native size and to the reported min and preferred layout
        /// sizes; the default of 1 keeps the sprite's native pixel size.
        /// </summary>
        [SerializeField] private Values.FloatValueRef _nativeSizeRatio = new(1);

        [SerializeField] private Image _image;
        [SerializeField] private bool _ignoreChangeIfImageDisabled;
        [SerializeField] private bool _disableImageIfNullSprite;

        [SerializeField] private bool _setNativeSize;
        [SerializeField] private bool _setNativePivot;
        [SerializeField] private RectTransform _setRectToPivot;
        [SerializeField] private RectTransform _setRectToSpriteBorder;

        private DrivenRectTransformTracker _tracker;
        private Canvas _canvas;

        /// <summary>
        /// Pixels-per-unit value last applied. UpdateCanvas compares against it so the rect work
        /// reruns only on a change. It starts at 100, the same default UpdateCanvas falls back to.
        /// </summary>
        private float _ppuRef = 100;

        #region SpriteTarget
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clears the image's sprite when this component is destroyed, so the image doesn't
            // keep showing the last value.
            _image.SafeSetSprite(null);
        }

        protected override void OnAfterOnEnable()
        {
            base.OnAfterOnEnable();
            // The canvas and scaler may have changed while disabled, so pixels-per-unit is re-read
            // on every enable.
            UpdateCanvas();
        }

        protected override void OnCanvasHierarchyChanged()
        {
            base.OnCanvasHierarchyChanged();
            // Moving in the canvas hierarchy can change which canvas and scaler apply, so the
            // pixels-per-unit check reruns.
            UpdateCanvas();
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            UpdateCanvas();
        }

        protected override void UpdateTarget(Sprite value)
        {
            if (_ignoreChangeIfImageDisabled)
            {
                // With the ignore flag set, a missing or disabled image skips the whole update,
                // including the sprite assignment and the rect work.
                if (_image.IsNull() || _image.enabled == false) return;
            }

            bool hasSprite = value.IsNotNull();
            if (_disableImageIfNullSprite)
            {
                // Only when the flag is set: a null sprite disables the image, and a non-null one
                // enables it again.
                _image.SafeSetEnabled(hasSprite);
            }

            _image.SafeSetSprite(value);
            // Recomputes size, pivot and dependent rects for the new sprite on every accepted
            // update.
            SetControlRect();
        }

        protected override void OnBeforeOnDisable()
        {
            base.OnBeforeOnDisable();
            // Releases all driven RectTransform properties while disabled; the next SetControlRect
            // registers them again.
            ClearDriverProperties();
        }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add((_image, GetSetterPropertyPath("sprite")));
        }
        #endregion SpriteTarget

        private float NativeSizeRatio => _nativeSizeRatio;
        
        #region LayoutElement IImpl
        /// <summary>
        /// Layout values are reported only when the image sits on this same GameObject. Otherwise
        /// every property returns -1, which layout groups treat as unset.
        /// </summary>
        private bool IsLayoutElement => _image != null && _image.transform == transform;
        public float minWidth => IsLayoutElement ? _image.minWidth * NativeSizeRatio : -1;
        public float preferredWidth => IsLayoutElement ? _image.preferredWidth * NativeSizeRatio : -1;
        public float flexibleWidth => IsLayoutElement ? _image.flexibleWidth : -1;

        public float minHeight => IsLayoutElement ? _image.minHeight * NativeSizeRatio : -1;
        public float preferredHeight => IsLayoutElement ? _image.preferredHeight * NativeSizeRatio : -1;
        public float flexibleHeight => IsLayoutElement ? _image.flexibleHeight : -1;

        /// <summary>
        /// Uses one above the image's own priority so these scaled values win over the image's. Min
        /// and preferred sizes are multiplied by the ratio, while flexible sizes pass through
        /// unscaled.
        /// </summary>
        public int layoutPriority => IsLayoutElement ? _image.layoutPriority + 1 : -1;

        // no need to implement for layout recalculation, since the image impl use the Sprite data
        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }

        // no need to implement, this component doesn't handle any parent layout
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
        #endregion LayoutElement IImpl

        /// <summary>
        /// This will calculate how communicate with the Image's <see cref="Canvas"/> in order to update the
        /// <see cref="Rect"/> size in function of the other setting
        /// </summary>
        private void UpdateCanvas()
        {
            // set size will always update with the Sprite Target

            float ppu = 100; // default unity Canvas ppu value

            // no size setting to update? skip
            if (_setNativeSize == false && _setRectToSpriteBorder.IsNull()) return;

            // no canvas? set size will be set later
            _canvas = _image.canvas;
            // Without a canvas, the cached value is reset to the default and no rect work happens
            // until a later enable or hierarchy change finds one.
            if (_canvas.IsNull())
            {
                _ppuRef = ppu;
                return;
            }

            // retrieve the canvas scaler
            if (_canvas.TryGetComponentInParent<CanvasScaler>(false, out var scaler) && scaler.enabled)
            {
                // Only an enabled CanvasScaler overrides the default of 100.
                ppu = scaler.referencePixelsPerUnit;
            }

            // the missing cache
            if (_canvas.referencePixelsPerUnit != ppu)
            {
                // Keeps the canvas's reference pixels-per-unit in step with the scaler's value.
                _canvas.referencePixelsPerUnit = ppu;
            }

            // no change: we don't need to recompute the positioning
            if (_ppuRef == ppu) return;

            // Example: the cache holds 100 and the scaler reports 32. The canvas is set to 32, the
            // cache becomes 32, and SetControlRect runs. A later call that still reads 32 returns
            // before this point.
            _ppuRef = ppu;
            SetControlRect();
        }

        private void SetControlRect()
        {
            // native size can't update yet: delay call
            if (_setNativeSize && _image.SafeTrySetNativeSize(_nativeSizeRatio) == false)
            {
                // If native sizing can't be applied yet, the whole rest of the pass waits for the
                // delayed callback instead of running only partly. That includes pivot, the
                // dependent rects and the driven properties.
                SafeEditorUtility.DelayUpdateCall += DelayUpdateCallEventHandler;
                return;
            }

            if (_setNativePivot) _image.SafeSetNativePivot();

            // The sprite is read back from the image rather than passed in, so the delayed retry
            // and the canvas path see the current sprite.
            var sprite = _image.Safe()?.sprite;

            if (sprite.IsNotNull())
            {
                SetRectToPivot(sprite);
                SetRectToSpriteBorder(sprite);
            }

            SetDrivenProperties();
        }

        private void DelayUpdateCallEventHandler()
        {
            // The retry is dropped if this component or its canvas is no longer active and
            // enabled.
            if (this.IsActiveAndEnabled() == false || _canvas.IsActiveAndEnabled() == false)
                return;

            SetControlRect();
        }

        private void SetRectToPivot(Sprite sprite)
        {
            if (_setRectToPivot.IsNull()) return;

            var spriteRect = sprite.rect;
            var pivot = sprite.pivot;

            // The sprite pivot is in pixels, so dividing by the sprite rect size gives a
            // normalized point. Example: a 200×100 sprite with pivot (50, 100) gives anchor (0.25,
            // 1).
            var anchor = new Vector2(
                pivot.x / spriteRect.width,
                pivot.y / spriteRect.height);

            _setRectToPivot.anchorMax = anchor;
            _setRectToPivot.anchorMin = anchor;
            // Both anchors collapse onto that point and the offset is zeroed, so the rect sits
            // exactly on the sprite pivot within its parent.
            _setRectToPivot.anchoredPosition = Vector2.zero;

            _setRectToPivot.SafeRequestRebuildLayout();
        }

        private void SetRectToSpriteBorder(Sprite sprite)
        {
            if (_setRectToSpriteBorder.IsNull()) return;

            // The sprite border is in pixels; dividing by the image's pixels-per-unit converts it
            // to units. Example: a border of 10 on each side at 100 ppu gives 0.1 on each side.
            Vector4 border = sprite.border / _image.pixelsPerUnit;
            // The image's world rect, combined with that border, gives the world rect applied to
            // the target.
            var rectWorld = _image.rectTransform.GetWorldRect().AddSpriteBorder(border);

            _setRectToSpriteBorder.ApplyWorldRect(rectWorld);
            _setRectToSpriteBorder.SafeRequestRebuildLayout();
        }

        private void SetDrivenProperties()
        {
            // Starting from a cleared tracker means settings that were switched off stop driving
            // their properties.
            ClearDriverProperties();

            var flag = (DrivenTransformProperties)0;

            // set nativeSize drive
            if (_setNativeSize == true)
            {
                // Native size drives this object's size and max anchor.
                flag |= DrivenTransformProperties.SizeDelta | DrivenTransformProperties.AnchorMax;
            }

            // set nativePivot drive
            if (_setNativePivot == true)
            {
                flag |= DrivenTransformProperties.PivotX | DrivenTransformProperties.PivotY;
            }

            // no driven needed: skip
            if (flag != 0) _tracker.Add(this, transform as RectTransform, flag);

            // no sprite: don't set any
            if ((_image.Safe()?.sprite).IsNull()) return;

            // Pivot and border rects are positioned only when the image has a sprite, so they are
            // marked driven only in that case too.
            const DrivenTransformProperties anchorsAndPosition = DrivenTransformProperties.Anchors |
                DrivenTransformProperties.AnchoredPosition;

            // pivot driven
            if (_setRectToPivot) _tracker.Add(this, _setRectToPivot, anchorsAndPosition);

            // Border fitting sets world position, rotation, scale and size, so all of these are
            // driven on the border rect.
            const DrivenTransformProperties borderDrive = DrivenTransformProperties.AnchoredPosition |
                DrivenTransformProperties.Rotation |
                DrivenTransformProperties.Scale |
                DrivenTransformProperties.SizeDelta;

            // border driven
            if (_setRectToSpriteBorder) _tracker.Add(this, _setRectToSpriteBorder, borderDrive);
        }

        private void ClearDriverProperties() => _tracker.Clear();
    }
}
