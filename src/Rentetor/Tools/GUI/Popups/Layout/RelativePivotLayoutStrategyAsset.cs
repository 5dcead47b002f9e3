/*
 * Asset wrapper that exposes a serialized RelativePivotLayoutStrategy as a LayoutStrategy and
 * reports the reversed direction.
 */
namespace Rentetor.Tools.GUI.Popups.Layout;
using UnityEngine;

[CreateAssetMenu(fileName = nameof(RelativePivotLayoutStrategyAsset) + ".layoutStrategy.asset", menuName = "Rentetor/GUI/Popups/Layout/" + nameof(RelativePivotLayoutStrategyAsset))]
public class RelativePivotLayoutStrategyAsset : LayoutStrategy
{
    [SerializeField]
    private RelativePivotLayoutStrategy _strategy;

    /// <summary>
    /// Negated, so pivots (1, 0.5) and (0, 0.5) give (1, 0).
    /// </summary>
    public Vector2 Direction => -this._strategy.Direction;

    public Rect GetPopupRect(ILayoutContext context, Rect prevRect, Rect popupRect, out bool isValid)
    {
        return this._strategy.GetPopupRect(context, prevRect, popupRect, out isValid);
    }

    public void Set(RelativePivotLayoutStrategy strategy)
    {
        this._strategy = strategy;
    }

    protected override bool TryGetValid(ILayoutContext context)
    {
        if (this._strategy.TryGetValidStrategy(context))
        {
            // Replaces the inner strategy's own assignment, so the context keeps this asset as its
            // current strategy and ComputeLayout later forwards to the inner ApplyLayout.
            context.CurrentStrategy = this;
            return true;
        }
            
        return false;
    }

    protected override void ComputeLayout(ILayoutContext context)
    {
        this._strategy.ApplyLayout(context);
    }
}
