/*
 * Navigation group contracts. A group is itself navigable, can test membership and can fill a
 * collection with its members. Separate interfaces receive pop and push from a context and answer
 * selection queries.
 */
using System.Collections.Generic;

namespace Rentetor.Tools.Navigation
{
    public interface INavigableGroup : INavigable
    {
        bool Contains(INavigable navigable);
        void Fill<T>(ICollection<T> navigables) where T : INavigable;
    }

    public interface INavigableGroupPop
    {
        void OnPop(NavigationContext context);
    }

    public interface INavigableGroupPush
    {
        void OnPush(NavigationContext context);
    }

    public interface INavigableGroupSelected
    {
        /// <summary>
        /// selected is passed by ref so the group can replace the current choice.
        /// </summary>
        bool TryGetSelected(NavigationContext context, ref INavigable selected);
    }
}
