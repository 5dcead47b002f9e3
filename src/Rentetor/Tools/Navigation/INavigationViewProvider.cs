/*
 * Fills a collection with views for a navigation context.
 */
using System.Collections.Generic;

namespace Rentetor.Tools.Navigation
{
    public interface INavigationViewProvider
    {
        void Fill<T>(NavigationContext context, ICollection<T> views);
    }
}
