/*
 * Popup layout contracts. A layout context exposes the popup element, its scale, the previous
 * rect, a validity check for a world rect, and an optional constraint rect. Strategies apply a
 * layout to a context. The strategy getters return only a bool, and CurrentStrategy can be set on
 * the context.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    public interface ILayoutContext
    {
        void FillComponents<T>(List<T> components);
        IPopupLayoutElement Popup { get; }
        ILayoutStrategy CurrentStrategy { get; set; }

        Vector2 GetScale();
        Rect GetPreviousRect();

        bool IsValid(Rect worldRect);
        bool TryGetConstraintRect(out Rect constraintRect);
    }
    public interface ILayoutStrategy
    {
        void ApplyLayout(ILayoutContext context);
    }

    public interface ILayoutStrategyGetter
    {
        bool TryGetValidStrategy(ILayoutContext context);
    }

    public interface INextLayoutStrategyGetter
    {
        bool TryGetValidNextStrategy(ILayoutContext context);
    }

    public interface IPopupLayoutElement
    {
        Rect GetRect();
        void SetAnchoredPosition(Vector2 position, Vector2 pivot);
        IEnumerator Fade(bool fadeIn);
    }
}
