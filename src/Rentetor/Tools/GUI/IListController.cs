/*
 * Receives a list of items to show, or clears the items it shows.
 */
using System.Collections.Generic;

namespace Rentetor.Tools.GUI
{
    public interface IListController<T>
    {
        void SetItems(List<T> items);
        void ClearItems();
    }
}
