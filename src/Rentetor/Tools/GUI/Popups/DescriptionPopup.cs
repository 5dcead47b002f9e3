/*
 * Poolable popup that shows a description's main text and then renders its extra content in one of
 * two ways. Either the first override processor that accepts the whole description takes over, or
 * every item processor handles every item. A component can be swapped in under a separate override
 * root, which hides the normal root. Callers are expected to call Prepare before SetDescription
 * and Fade, so the popup starts blank, invisible and on its normal root. ResetElement undoes
 * content only, clearing the text and giving each processor a chance to remove what it added.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.GUI.Popups.Layout;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI.Popups
{
    public class DescriptionPopup : UIBehaviour, IPoolable, IPopupLayoutElement
    {
        [SerializeField]
        private RentetorText _text;

        [SerializeField]
        private CanvasFade _fade;

        [SerializeField]
        private RectTransform _root;

        [SerializeField]
        private RectTransform _overrideRoot;

        [SerializeField]
        private RectTransform _layout;
        
        [SerializeField]
        private List<DescriptionOverrideProcessor> _overrides;
        
        [SerializeField]
        private List<DescriptionItemProcessor> _modules;
        
        private RectTransform _rect;

        /// <summary>
        /// Cached lazily. The component is fetched again whenever the cached value comes back null
        /// from Safe().
        /// </summary>
        public RectTransform Rect => _rect.Safe() ?? (_rect = GetComponent<RectTransform>().Safe());
        public Rect GetRect() => Rect.GetWorldRect();

        public RectTransform Layout => _layout;

        protected override void OnDestroy()
        {
            ResetElement();
            base.OnDestroy();
        }

        public void SetDescription(Description description)
        {
            _text.SetText(description.description);
            
            // Overrides are tried in list order, and the first one returning true ends the method.
            // In that case no item processor runs at all.
            foreach (var processor in _overrides)
            {
                if (processor != null && processor.Process(this, description))
                {
                    return;
                }
            }
            
            // Each item goes through each module processor, so 3 items and 2 modules mean 6
            // Process calls, in item-major order.
            foreach (var item in description.items)
            {
                foreach (var processor in _modules)
                {
                    processor.Process(this, item);
                }
            }
        }
        
        public void SetText(string text)
        {
            _text.SetText(text);
        }

        public IEnumerator Fade(bool fadeIn)
        {
            return _fade.FadeRoutine(fadeIn);
        }
        
        public void SetAnchoredPosition(Vector2 position, Vector2 pivot)
        {
            // Dividing by lossyScale turns the given offset into the rect's unscaled units; for
            // example, (200, 100) at a scale of 2 becomes (100, 50).
            Rect.anchoredPosition = position / (Vector2)Rect.lossyScale;
            Rect.pivot = pivot;
        }

        /// <summary>
        /// A non-null component is moved under the override root, its local rect is reset, and the
        /// normal root is hidden. Passing null shows the normal root again and hides the override
        /// root.
        /// </summary>
        public void AddOverride<T>(T overridePopup) where T : Component
        {
            bool isOverride = overridePopup.IsNotNull();
            
            _root.SafeSetGameobjectActive(!isOverride);
            overridePopup.SafeSetParent(_overrideRoot);
            if (isOverride)
            {
                overridePopup.transform.ResetLocalRect();
            }
            _overrideRoot.SafeSetGameobjectActive(isOverride);
        }

        /// <summary>
        /// A component counts as the override only while it is a direct child of the override root.
        /// </summary>
        public bool IsOverride<T>(T overridePopup) where T : Component
        {
            if (overridePopup.IsNull())
            {
                return false;
            }

            return overridePopup.transform.parent == _overrideRoot;
        }

        /// <summary>
        /// Initial state: no text, instantly faded out, normal root visible, override root hidden.
        /// </summary>
        public void Prepare()
        {
            SetText(null);
            _fade.FadeImmediate(false);
            _root.SafeSetGameobjectActive(true);
            _overrideRoot.SafeSetGameobjectActive(false);
        }

        /// <summary>
        /// Leaves visibility alone, because Prepare restores that. Null processor entries are
        /// skipped here.
        /// </summary>
        public void ResetElement()
        {
            _text.SetText(null);
            
            foreach (var processor in _overrides)
            {
                processor?.Clear(this);
            }
            
            foreach (var processor in _modules)
            {
                processor?.Clear(this);
            }
        }
    }
}
