/*
 * Merges the incoming rects into one bounding rect through Expand, then grows it by _padding;
 * returns false when there are no rects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    internal class RectExpand : RectOperator
    {
        [SerializeField] private RectOffset _padding;
        protected override bool TryPerformRect(List<Rect> rects, out Rect expanded)
        {
            expanded = Rect.zero;
            if (rects.IsNullOrEmpty())
            {
                return false;
            }
            foreach (var rect in rects)
            {
                // Rect.zero means nothing has been taken yet, so the first rect seeds the result.
                if (expanded == Rect.zero)
                {
                    expanded = rect;
                }
                else
                {
                    expanded = expanded.Expand(rect);
                }
            }
            expanded = expanded.Add(_padding);
            return true;
        }
    }
}
