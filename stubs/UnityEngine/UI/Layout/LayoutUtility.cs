// Stand-in for UnityEngine.UI.LayoutUtility (Unity's uGUI package): a rect's layout sizes, read from
// the ILayoutElement components on it.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        }

        public static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
        }

        public static float GetMinWidth(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.minWidth, 0f);
        }

        // Never less than the min width.
        public static float GetPreferredWidth(RectTransform rect)
        {
            return Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0f), GetLayoutProperty(rect, e => e.preferredWidth, 0f));
        }

        public static float GetFlexibleWidth(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.flexibleWidth, 0f);
        }

        public static float GetMinHeight(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.minHeight, 0f);
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0f), GetLayoutProperty(rect, e => e.preferredHeight, 0f));
        }

        public static float GetFlexibleHeight(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.flexibleHeight, 0f);
        }

        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            return GetLayoutProperty(rect, property, defaultValue, out _);
        }

        // Among the active and enabled ILayoutElement components of rect that give the property a
        // value (a negative value means none), the highest layoutPriority wins; on equal priority the
        // largest value wins. defaultValue when none gives it.
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source)
        {
            source = null;
            if (rect == null)
            {
                return 0f;
            }

            float result = defaultValue;
            int bestPriority = int.MinValue;
            var elements = new List<ILayoutElement>();
            rect.GetComponents(elements);
            foreach (var element in elements)
            {
                if (element is Behaviour behaviour && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }

                int priority = element.layoutPriority;
                if (priority < bestPriority)
                {
                    continue;
                }

                float value = property(element);
                if (value < 0f)
                {
                    continue;
                }

                if (priority > bestPriority)
                {
                    result = value;
                    bestPriority = priority;
                    source = element;
                }
                else if (value > result)
                {
                    result = value;
                    source = element;
                }
            }

            return result;
        }
    }
}
