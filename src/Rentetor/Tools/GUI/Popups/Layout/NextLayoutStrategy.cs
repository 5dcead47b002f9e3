/*
 * Lets the component strategy that placed the previous popup choose for the next one. It finds the
 * latest recorded strategy and, if that strategy implements INextLayoutStrategyGetter as
 * FixPopupStrategy and ExtraRectPopupStrategy do, calls its TryGetValidNextStrategy. Any other
 * context or strategy gives false.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups.Layout
{
    [CreateAssetMenu(fileName = "NextLayoutStrategy.layoutStrategy.asset",
                     menuName = "Rentetor/GUI/Popups/Layout/NextLayoutStrategy")]
    internal class NextLayoutStrategy : LayoutStrategyBase
    {
        protected override bool TryGetValid(ILayoutContext context)
        {
            if (context is not ChainLayoutContext chainContext)
                return false;

            if (!chainContext.TryGetPreviousStrategy(out ILayoutStrategy prevStrategy))
                return false;

            return prevStrategy is INextLayoutStrategyGetter nextStrategyGetter &&
                   nextStrategyGetter.TryGetValidNextStrategy(chainContext);
        }
    }
}
