/*
 * Receives selection from a navigation context.
 */
using System;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace Rentetor.Tools.Navigation
{
    public interface INavigableSelect
    {
        void OnSelect(NavigationContext context);
    }
}
