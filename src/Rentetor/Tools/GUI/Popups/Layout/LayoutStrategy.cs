/*
 * Base for strategy assets that can be both selected and applied; ApplyLayout forwards to the
 * subclass's ComputeLayout.
 */
namespace Rentetor.Tools.GUI.Popups.Layout
{
    public abstract class LayoutStrategy : LayoutStrategyBase, ILayoutStrategy
    {
        protected abstract void ComputeLayout(ILayoutContext context);

        public void ApplyLayout(ILayoutContext context)
            => ComputeLayout(context);
    }
}
