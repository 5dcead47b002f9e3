/*
 * Asset base for strategy getters; PopupsLayoutChain treats a true TryGetValidStrategy as meaning
 * CurrentStrategy is ready to apply.
 */
namespace Rentetor.Tools.GUI.Popups.Layout
{
    public abstract class LayoutStrategyBase : RentetorScriptableObject, ILayoutStrategyGetter
    {
        protected abstract bool TryGetValid(ILayoutContext context);
        
        public bool TryGetValidStrategy(ILayoutContext context)
            => TryGetValid(context);
    }
}
