/*
 * Ties min and preferred size together per axis. MinAsPrefered reports the preferred size as the
 * minimum, PreferedAsMin reports the minimum as the preferred size, and None passes both through.
 * Values come from a sibling layout element on the same object with a lower layoutPriority. That
 * sibling is cached until ResetReference runs or the priority changes. Flexible sizes always
 * return -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
    public class LayoutElementOverride : MonoBehaviour, ILayoutElement
    {
        /////////////////////////////////////// ENUMS  /////////////////////////////////////
        public enum OverrideMode { None, PreferedAsMin, MinAsPrefered }

        /////////////////////////////////////// PROPERTIES //////////////////////////////////
        List<ILayoutElement> LayoutElements => _layoutElements ??= new List<ILayoutElement>();
        public ILayoutElement Reference
        {
            get
            {
                if (_reference == null)
                {
                    GetComponents(LayoutElements);
                    // Unlike the other components, this one is not sorted. It starts with the
                    // first sibling below its own priority and then moves to higher priorities
                    // below its own. Siblings at or above this one's priority are skipped.
                    foreach (var element in LayoutElements)
                    {
                        // Example: with our priority 5 and siblings at 2, 4 and 1, the sibling at
                        // 4 is kept.
                        if (this.Equals(element) || element.layoutPriority >= layoutPriority) { continue; }
                        if (_reference == null) { _reference = element; }
                        else if (_reference.layoutPriority < element.layoutPriority &&
                            element.layoutPriority < layoutPriority)
                        { _reference = element; }
                    }
                }
                return _reference;
            }
        }
        /////////////////////////////////////// FIELDS /////////////////////////////////////
        [SerializeField]
        OverrideMode _overrideWidth;
        [SerializeField]
        OverrideMode _overrideHeight;
        [SerializeField]
        int _layoutPriority;
        List<ILayoutElement> _layoutElements;
        ILayoutElement _reference;

        /////////////////////////////////////// METHODS ////////////////////////////////////
        public float minWidth
        {
            get
            {
                switch (_overrideWidth)
                {
                    // Example: a sibling min of 30 and preferred of 80 give 80 for both min and
                    // preferred in this mode.
                    case OverrideMode.MinAsPrefered: return preferredWidth;
                    // Without a sibling the minimum width is 0, while the other sizes fall back to
                    // -1.
                    default: return Reference?.minWidth ?? 0;
                }
            }
        }
        public float preferredWidth
        {
            get
            {
                switch (_overrideWidth)
                {
                    // Redirects only one way: preferred reads min, and min in this mode reads the
                    // sibling, so there is no loop; with 30 and 80, both become 30.
                    case OverrideMode.PreferedAsMin: return minWidth;
                    default: return Reference?.preferredWidth ?? -1;
                }
            }
        }
        public float flexibleWidth => -1;
        public float minHeight
        {
            get
            {
                switch (_overrideHeight)
                {
                    case OverrideMode.MinAsPrefered: return preferredHeight;
                    default: return Reference?.minHeight ?? -1;
                }
            }
        }
        public float preferredHeight
        {
            get
            {
                switch (_overrideHeight)
                {
                    case OverrideMode.PreferedAsMin: return minHeight;
                    default: return Reference?.preferredHeight ?? -1;
                }
            }
        }
        public float flexibleHeight => -1;
        public int layoutPriority
        {
            get => _layoutPriority;
            set
            {
                _layoutPriority = value;
                // Only clears the cached sibling; no rebuild is requested here.
                ResetReference();
            }
        }
        public void CalculateLayoutInputHorizontal()
        {
            // Lets the sibling compute its input before its sizes are read.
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
    }
}
