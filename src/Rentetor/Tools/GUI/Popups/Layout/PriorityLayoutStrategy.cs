/*
 * Tries its listed strategies in order and stops at the first one that accepts, so later ones
 * never get to set CurrentStrategy; an empty list rejects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    [CreateAssetMenu(fileName = "PriorityLayoutStrategy.layoutGroupStrategy.asset",
                     menuName = "Rentetor/GUI/Popups/Layout/PriorityLayoutStrategy")]
    public class PriorityLayoutStrategy : LayoutStrategyBase
    {
        [SerializeField]
        private List<LayoutStrategyBase> _strategies;

        protected override bool TryGetValid(ILayoutContext context)
        {
            foreach (LayoutStrategyBase strategy in _strategies)
            {
                if (strategy.TryGetValidStrategy(context))
                    return true;
            }

            return false;
        }
    }
}
