/*
 * Navigation group that collects its items from its children and collects them again when its
 * direct children change.
 */
using System.Collections.Generic;

namespace Rentetor.Tools.Navigation
{
    public class DirectionNavigableGroup : ADirectionNavigableGroup
    {
        protected override void RefreshItems(List<INavigable> items) => this.FillChildElement(items);
        protected void OnTransformChildrenChanged() => CallItemsDirty();
    }
}
