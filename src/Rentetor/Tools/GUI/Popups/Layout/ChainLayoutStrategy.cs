/*
 * Chains strategies by history: given the strategy that placed the most recent popup in the chain,
 * it looks up a configured successor and asks that successor to choose the layout for the current
 * popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    [CreateAssetMenu(fileName = "ChainLayoutStrategy.layoutGroupStrategy.asset",
                     menuName = "Rentetor/GUI/Popups/Layout/ChainLayoutStrategy")]
    public class ChainLayoutStrategy : LayoutStrategyBase
    {
        [Serializable]
        private class ChainPair : Pair<LayoutStrategy, LayoutStrategyBase> {}

        [Serializable]
        private class ChainsDico : SerializedDictionary<LayoutStrategy, LayoutStrategyBase, ChainPair>
        {
            public ChainsDico() {}

            public ChainsDico(IDictionary<LayoutStrategy, LayoutStrategyBase> dictionary)
                : base(dictionary) {}

            public ChainsDico(IEqualityComparer<LayoutStrategyBase> comparer)
                : base(comparer) {}

            public ChainsDico(int capacity)
                : base(capacity) {}

            public ChainsDico(IEnumerable<(LayoutStrategy, LayoutStrategyBase)> enumerable)
                : base(enumerable) {}

            public ChainsDico(IDictionary<LayoutStrategy, LayoutStrategyBase> dictionary, IEqualityComparer<LayoutStrategyBase> comparer)
                : base(dictionary, comparer) {}

            public ChainsDico(int capacity, IEqualityComparer<LayoutStrategy> comparer)
                : base(capacity, comparer) {}

            public ChainsDico(IEnumerable<(LayoutStrategy, LayoutStrategyBase)> enumerable, IEqualityComparer<LayoutStrategyBase> comparer)
                : base(enumerable, comparer) {}
        }

        /// <summary>
        /// Serialized map from the strategy used on the previous chain entry to the strategy to try
        /// now.
        /// </summary>
        [SerializeField]
        private ChainsDico _chains;

        /// <summary>
        /// Fails unless the context is a ChainLayoutContext, some entry has a recorded strategy,
        /// that strategy is a LayoutStrategy asset, and it is a key in _chains; a recorded
        /// component strategy such as FixPopupStrategy never matches. On success, the successor's
        /// own TryGetValidStrategy decides and sets CurrentStrategy.
        /// </summary>
        protected override bool TryGetValid(ILayoutContext context)
        {
            if (context is ChainLayoutContext chainContext && chainContext.TryGetPreviousStrategy(out ILayoutStrategy prevStrategy) && prevStrategy is LayoutStrategy layoutStrategy && _chains.TryGetValue(layoutStrategy, out LayoutStrategyBase predecessor))
                return predecessor.TryGetValidStrategy(context);
            return false;
        }
    }
}
