/*
 * Base component for navigable UI elements. It holds a delegate of change callbacks that
 * OnNavigationChange invokes, plus a list of registered views copied out by Fill. When it is
 * enabled or moved to a new parent, it sends an INavigationChangeHandler message to its parents so
 * that they can react.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    /// <remarks>
    /// a Navigable is an <see cref="INavigable"/> with an <see cref="INavigationView"/>
    /// </remarks>
    /// <inheritdoc cref="Rentetor.Tools.Navigation.INavigable"/>
    [ExecuteAlways]
    [DisallowMultipleComponent]
    public abstract class ANavigable : UIBehaviour, Rentetor.Tools.GUI.IUpdateableObject, Rentetor.Tools.GUI.IUpdateableObject<Action>, INavigable, INavigationViewProvider, Rentetor.Tools.GUI.IRegistrer<INavigationView>
    {
        /// <summary>
        /// The combined delegate built from the callbacks passed with toggle true.
        /// </summary>
        private Action _onNavigationChange = null;
        private List<UnityEngine.Object> _listeners;
        private List<INavigationView> _views;
        private List<UnityEngine.Object> Listeners => _listeners ??= new();
        private List<INavigationView> Views => _views ??= new();
        /// <inheritdoc/>
        public abstract bool IsInteractable { get; }

        #region GUI.IUpdateableObject
        /// <inheritdoc/>
        public void RegisterUpdateCallback(UnityEngine.Object listener, Action callback, bool toggle)
        {
            // Delegate rules apply: adding the same callback twice makes it run twice, and each
            // removal takes out one instance.
            if (toggle)
            {
                _onNavigationChange += callback;
                Listeners.Add(listener);
            }
            else
            {
                Listeners.Remove(listener);
                _onNavigationChange -= callback;
            }
        }
        #endregion
        #region GUI.IRegistrer
        /// <inheritdoc/>
        public void Register(INavigationView item, bool toggle)
        {
            Views.RegisterElement(item, toggle);
        }
        #endregion
        #region INavigationViewProvider

        /// <inheritdoc cref="INavigationViewProvider.Fill{T}(NavigationContext, ICollection{T})"/>
        public void Fill<T>(NavigationContext context, ICollection<T> views)
        {
            _views.FillCast(views);
        }
        #endregion
        #region IListenableNavigable
        /// <inheritdoc/>
        public virtual void OnNavigationChange()
        {
            _onNavigationChange?.Invoke();
        }
        #endregion
        /// <summary>
        /// A message call to <see cref="INavigationChangeHandler.OnNavigationChange"/> in parent objects if available
        /// </summary>
        protected void CallOnNavigationChangeInParent()
        {
            // Sent on enable and on reparent because both change which navigables a parent
            // contains.
            InterfaceMessage.ExecuteInParent<INavigationChangeHandler>(gameObject, NavigationInterfaceMessage.NavigationChangeHandler);
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            CallOnNavigationChangeInParent();
        }
        /// <inheritdoc/>
        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            CallOnNavigationChangeInParent();
        }

        /// <summary>
        /// Lets INavigable expose the component's GameObject through the interface.
        /// </summary>
        UnityEngine.GameObject INavigable.gameObject => gameObject;
    }
}
