/*
 * Combines a sibling layout element's min and preferred sizes with each axis's override value
 * through SOverrideFloat.Max, and reports the result as its own size. The sibling is the
 * highest-priority layout element on the same object below this component's priority. It is found
 * once and cached until ResetReference runs or the priority changes. Flexible sizes return -1,
 * which leaves them to other elements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
    public class LayoutElementMax : MonoBehaviour, ILayoutElement
    {
        /////////////////////////////////////// PROPERTIES //////////////////////////////////
        List<ILayoutElement> LayoutElements => _layoutElements ??= new List<ILayoutElement>();
        public ILayoutElement Reference
        {
            get
            {
                // The search runs again on each access while no sibling matches.
                if (_reference == null)
                {
                    GetComponents(LayoutElements);
                    LayoutElements.Sort((e1, e2) => e1.layoutPriority.CompareTo(e2.layoutPriority));
                    foreach (var element in LayoutElements)
                    {
                        if (this.Equals(element)) { continue; }
                        // The order is ascending, so each later match has a higher priority; the
                        // last one below our own is kept.
                        if (element.layoutPriority >= layoutPriority) { break; }
                        _reference = element;
                    }
                }
                return _reference;
            }
        }
        /////////////////////////////////////// FIELDS /////////////////////////////////////
        [SerializeField]
        SOverrideFloat _overrideMaxWidth = new SOverrideFloat(-1);
        [SerializeField]
        SOverrideFloat _overrideMaxHeight = new SOverrideFloat(-1);
        [SerializeField]
        int _layoutPriority;
        List<ILayoutElement> _layoutElements;
        ILayoutElement _reference;

        /////////////////////////////////////// METHODS ////////////////////////////////////
        public SOverrideFloat OverrideMaxWidth { get => _overrideMaxWidth; set { _overrideMaxWidth = value; UpdateLayout(); } }
        /// <summary>
        /// Both override setters request a rebuild so a new value applies.
        /// </summary>
        public SOverrideFloat OverrideMaxHeight { get => _overrideMaxHeight; set { _overrideMaxHeight = value; UpdateLayout(); } }
        /// <summary>
        /// -1 is passed when there is no sibling.
        /// </summary>
        public float minWidth => _overrideMaxWidth.Max(Reference?.minWidth ?? -1);
        public float preferredWidth => _overrideMaxWidth.Max(Reference?.preferredWidth ?? -1);
        public float flexibleWidth => -1f;
        public float minHeight => _overrideMaxHeight.Max(Reference?.minHeight ?? -1);
        public float preferredHeight => _overrideMaxHeight.Max(Reference?.preferredHeight ?? -1);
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
        private void UpdateLayout() => (transform as RectTransform).SafeRequestRebuildLayout();
    }
}
