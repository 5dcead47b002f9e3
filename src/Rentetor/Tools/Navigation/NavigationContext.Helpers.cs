namespace Rentetor.Tools.Navigation
{
    using System;
    using System.Collections.Generic;
    using UnityEngine.InputSystem;

    public partial class NavigationContext : IDisposable
    {
        /// <summary>
        /// Adds the item when it is a T; null and destroyed objects are left out.
        /// </summary>
        private static void TryFill<T>(List<T> list, object item)
        {
            if (item is not T value) return;
            if (item is UnityEngine.Object unityObject && unityObject.IsNull()) return;

            list.Add(value);
        }

        /// <summary>
        /// Registers the navigable as the listener of the input when it handles THandler.
        /// </summary>
        private void RegisterInputHandlerListener<T, THandler>(T navigable,
            NavigationInterfaceMessage.MessageFunction<THandler> functor, InputAction input, bool toggle)
            where T : INavigable
        {
            if (navigable is THandler handler) Register(functor, handler, input, toggle);
        }
    }
}
