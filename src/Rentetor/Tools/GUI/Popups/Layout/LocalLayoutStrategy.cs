/*
 * Defers to strategy getter components found from the newest chain anchor upward, taking the first
 * one that accepts.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    [CreateAssetMenu(fileName = "LocalLayoutStrategy.layoutStrategy.asset",
                     menuName = "Rentetor/GUI/Popups/Layout/LocalLayoutStrategy")]
    internal class LocalLayoutStrategy : LayoutStrategyBase
    {
        protected override bool TryGetValid(ILayoutContext context)
        {
            // The using scope ends on every exit, including the early return; an empty chain makes
            // FillComponents throw.
            using (PoolableList<ILayoutStrategyGetter>.Pool(out var layoutStrategies))
            {
                context.FillComponents<ILayoutStrategyGetter>(layoutStrategies);
                
                foreach (ILayoutStrategyGetter strategy in layoutStrategies)
                {
                    if (strategy.TryGetValidStrategy(context))
                        return true;
                }

                return false;
            }
        }
    }
}
