/*
 * Keeps `_admin.WindowRect` matched to this RectTransform's world rect. It recomputes the rect
 * when the enabled component starts, when its dimensions change, and in LateUpdate when the
 * transform is flagged as changed. The rect is converted against the root canvas's pixel rect and
 * scaled to the admin's reference screen size.
 */
using UnityEngine;

namespace Rentetor.Tools.IMGUI
{
    using UnityEngine.EventSystems;

    /// <summary>
    /// Same as Units2AdminInterface but with Rect. Use this if you need to have a specific Rect instead of the one calculated automatically.
    /// </summary>
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    class Rect2AdminInterface : UIBehaviour
    {
        [SerializeField] BaseAdminInterface _admin;

        [System.NonSerialized] RectTransform _rectTransform;
        RectTransform RectTransform
        {
            get { return _rectTransform ??= (transform as RectTransform); }
        }

        Rect GetRect()
        {
            return RectTransform.GetWorldRect(); ;
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            UpdateRect();
        }

        protected override void OnEnable()
        {
            UpdateRect();
        }

        void LateUpdate()
        {
            if (transform.hasChanged)
            {
                // The flag is cleared here so the same movement does not cause another update on
                // later frames.
                transform.hasChanged = false;
                UpdateRect();
            }
        }

        void UpdateRect()
        {
            // With no admin assigned or no parent Canvas, the previous WindowRect is left as it
            // was.
            if (_admin.IsNull()) return;

            var imguiRect = GetRect();
            if (!this.TryGetComponentInParent<Canvas>(false, out var canvas)) return;

            var canvasRect = canvas.rootCanvas.pixelRect;
            var convertToIMGUI = imguiRect.ConvertToIMGUI(canvasRect);
            // This is a component-wise Vector2 division. For example, a reference of 1920x1080 on
            // a 960x540 root canvas gives a ratio of (2, 2).
            var ratio = _admin.ScreenSizeReference / canvasRect.size;
            var scaledRect = convertToIMGUI.Scale(ratio);
            _admin.WindowRect = scaledRect;
        }
    }
}
