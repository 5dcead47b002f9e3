/*
 * Receives move events from a navigation context.
 */
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public interface INavigableMove
    {
        void OnMove(NavigationContext context);
    }
}
