/*
 * Makes layout groups skip this element whenever its bool value is false, and requests a layout
 * rebuild on each change so the new setting takes effect.
 */
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
    public class BoolTargetLayoutIgnorer : BoolTarget, ILayoutIgnorer
    {
        private RectTransform _rect = null;

        private RectTransform Rect
        {
            get
            {
                if (_rect != null) return _rect;
                else return _rect = GetComponent<RectTransform>();
            }
        }

        public bool ignoreLayout => !GetValue();

        protected override void UpdateTarget(bool value)
        {
            Rect.SafeRequestRebuildLayout();
        }
    }
}
