/*
 * Tracks whether a UI element is hovered by the pointer or selected, through the event system or a
 * navigation context, and reports one combined highlight state. Pointer handlers write IsEnter and
 * selection handlers write IsSelect. Each setter ignores repeated values and forwards a change
 * only when the other flag is off. The output therefore turns true on the first of the two flags
 * and false only when the last one clears. That output sets a bool target and registers or
 * unregisters a rect transform with a reference. Disabling forces the output off, and enabling
 * clears both flags without pushing anything.
 */
using Rentetor.Tools.References;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.EventSystems;
using Rentetor.Tools.Navigation;

namespace Rentetor.Tools.GUI
{
    public class HoverRect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, INavigableSelect, INavigableDeselect
    {
        [SerializeField] private BoolTarget _isHover;
        [SerializeField] private RectTransformReference _reference;
        [SerializeField] private RectTransform _targetTransform;

        private bool _isEnter;
        private bool _isSelect;
        public bool IsEnter { 
            get => _isEnter;
            // Example: with selection already on, the pointer entering or leaving only changes the
            // flag, because the output is already true and must stay true until selection also
            // clears.
            set
            {
                if (value == _isEnter)
                {
                    return;
                }
                _isEnter = value;
                if (_isSelect)
                {
                    return;
                }
                Set(value);
            }
        }

        public bool IsSelect {
            get => _isSelect;
            set
            {
                if (value == _isSelect)
                {
                    return;
                }
                _isSelect = value;
                if (_isEnter)
                {
                    return;
                }
                Set(value);
            }
        }
        private void OnEnable()
        {
            // The fields are reset directly rather than through the properties, so enabling sends
            // nothing to the target or the reference; the false state was already pushed by
            // OnDisable.
            _isEnter = false;
            _isSelect = false;
        }

        private void OnDisable()
        {
            // Takes the unlogged path, so disabling clears the hover target and unregisters the
            // rect whatever the flags were.
            SetNoLog(false, GetRectTransform());
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            IsEnter = true;
            eventData.Use();
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {
            IsEnter = false;
            eventData.Use();
        }

        public void OnSelect(BaseEventData eventData)
        {
            IsSelect = true;
            eventData.Use();
        }
        
        public void OnDeselect(BaseEventData eventData)
        {
            IsSelect = false;
            eventData.Use();
        }

        
        private void Set(bool toggle)
        {
            RectTransform rect = GetRectTransform();
            Debug.Log($"HoverRect {name} set {toggle} {_reference}: {rect}", this);
            SetNoLog(toggle, rect);
        }

        private void SetNoLog(bool toggle, RectTransform rect)
        {
            _isHover.SafeSetValue(toggle);
            _reference.RegisterObject(rect, toggle);
        }

        private RectTransform GetRectTransform()
        {
            // Prefers the configured target transform when Safe yields one; otherwise it falls
            // back to this object's own transform, which the cast turns into null if it is not a
            // RectTransform.
            return _targetTransform.Safe<RectTransform>() ?? transform as RectTransform;
        }

        /// <summary>
        /// Navigation selection feeds the same IsSelect flag as event-system selection, so either
        /// source counts as selected.
        /// </summary>
        public void OnSelect(NavigationContext context)
        {
            IsSelect = true;
            context.Use();
        }

        public void OnDeselect(NavigationContext context)
        {
            IsSelect = false;
            context.Use();
        }
    }
}
