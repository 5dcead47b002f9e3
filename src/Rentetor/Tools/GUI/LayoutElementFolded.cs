/*
 * Animates the folding of an element. On each enabled axis it reports the min and preferred size
 * of a sibling layout element scaled by _foldValue, so 1 gives the full size and 0 collapses it.
 * The sibling is the one with the highest layoutPriority below this component's own. Because
 * LayoutUtility prefers the highest-priority non-negative value, the scaled size then wins over
 * the original. The chosen sibling stays cached until ResetReference runs or the priority changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Rentetor.Tools.GUI
{
    public class LayoutElementFolded : MonoBehaviour, ILayoutElement, ILayoutIgnorer
    {
        /////////////////////////////////////// PROPERTIES //////////////////////////////////
        List<ILayoutElement> LayoutElements => _layoutElements ??= new List<ILayoutElement>();
        public ILayoutElement Reference
        {
            get
            {
                // The search runs only while nothing is cached, so with no match it repeats on
                // every access.
                if (_reference == null)
                {
                    // GetComponents also returns this component, hence the self check below.
                    GetComponents(LayoutElements);
                    LayoutElements.Sort((e1, e2) => e1.layoutPriority.CompareTo(e2.layoutPriority));
                    foreach (var element in LayoutElements)
                    {
                        if (this.Equals(element)) { continue; }
                        // The list is sorted ascending, so the last element kept is the highest
                        // priority below our own; for example, siblings at 0, 1 and 3 with our
                        // priority 2 pick the sibling at 1.
                        if (element.layoutPriority >= layoutPriority) { break; }
                        _reference = element;
                    }
                }
                return _reference;
            }
        }
        /////////////////////////////////////// FIELDS /////////////////////////////////////
        [SerializeField]
        bool _ignoreLayoutIfZero = true;
        [SerializeField, Range(0f, 1f)]
        float _foldValue = 1f;
        [SerializeField]
        bool _foldWidth;
        [SerializeField]
        bool _foldHeight;
        [SerializeField]
        int _layoutPriority;
        List<ILayoutElement> _layoutElements;
        ILayoutElement _reference;

        /////////////////////////////////////// METHODS ////////////////////////////////////
        public float minWidth
        {
            get
            {
                var reference = Reference;
                // -1 means no value: the axis is not folded, there is no sibling, or the sibling
                // gives no value itself.
                if (!_foldWidth || reference == null || reference.minWidth < 0f) { return -1f; }
                // Example: a sibling width of 200 and a fold of 0.25 give 50.
                return Mathf.Lerp(0f, reference.minWidth, _foldValue);
            }
        }
        public float preferredWidth
        {
            get
            {
                var reference = Reference;
                if (!_foldWidth || reference == null || reference.preferredWidth < 0f) { return -1f; }
                return Mathf.Lerp(0f, reference.preferredWidth, _foldValue);
            }
        }
        /// <summary>
        /// Flexible sizes are never overridden.
        /// </summary>
        public float flexibleWidth => -1f;
        public float minHeight
        {
            get
            {
                var reference = Reference;
                if (!_foldHeight || reference == null || reference.minHeight < 0f) { return -1f; }
                return Mathf.Lerp(0f, reference.minHeight, _foldValue);
            }
        }
        public float preferredHeight
        {
            get
            {
                var reference = Reference;
                if (!_foldHeight || reference == null || reference.preferredHeight < 0f) { return -1f; }
                return Mathf.Lerp(0f, reference.preferredHeight, _foldValue);
            }
        }
        public float flexibleHeight => -1f;
        public int layoutPriority
        {
            get => _layoutPriority;
            set
            {
                _layoutPriority = value;
                // A new priority can select a different sibling.
                ResetReference();
            }
        }
        public float FoldValue
        {
            get => _foldValue;
            // Mathf.Lerp clamps its factor, so values outside 0..1 act as 0 or 1.
            set
            {
                _foldValue = value;
                UpdateLayout();
            }
        }
        /// <summary>
        /// With the option on, a fully folded element drops out of parent layouts entirely, spacing
        /// included.
        /// </summary>
        public bool ignoreLayout => _ignoreLayoutIfZero && _foldValue.Approximately(0);

        public void CalculateLayoutInputHorizontal()
        {
            // Lets the sibling compute its input before its sizes are scaled.
            Reference?.CalculateLayoutInputHorizontal();
        }
        public void CalculateLayoutInputVertical()
        {
            Reference?.CalculateLayoutInputVertical();
        }
        public void ResetReference()
        {
            _reference = null;
        }
        private void UpdateLayout() => (transform as RectTransform).SafeRequestRebuildLayout();
    }
}
