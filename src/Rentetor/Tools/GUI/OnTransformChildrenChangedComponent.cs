/*
 * Calls subscribed callbacks with this transform when its children change, when it is enabled or
 * disabled, or when watched sources report a change. The abstract base connects to its sources
 * through Register, and only while it has at least one callback.
 * OnTransformChildrenChangedComponent watches other instances of itself, so a change in a nested
 * one reaches callbacks on the outer one.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace Rentetor.Tools.GUI
{
    public abstract class AOnTransformChildrenChangedComponent : UIBehaviour, IUpdateableObject<Action<Transform>>
    {
        private Action<Transform> _onChildCallback;

        private List<Object> _listeners;
        protected List<Object> Listeners => _listeners ?? (_listeners = new List<Object>());

        private Action<Transform> _onComponentsChangeCallback;
        protected Action<Transform> OnComponentsChangeCallback => _onComponentsChangeCallback ?? (_onComponentsChangeCallback = OnComponentsChange);

        /// <summary>
        /// Null callbacks are ignored. The first subscriber registers with the sources and the last
        /// one to leave unregisters; while inactive, OnEnable and OnDisable handle this instead.
        /// </summary>
        public void RegisterUpdateCallback(Object listener, Action<Transform> callback, bool toggle)
        {
            if (callback == null)
                return;
            if (toggle)
            {
                // The check runs before adding, so Register runs only on the change from no
                // callbacks to one.
                if (_onChildCallback == null && isActiveAndEnabled)
                    Register(true);
                _onChildCallback += callback;
                Listeners.Add(listener);
            }
            else
            {
                Listeners.Remove(listener);
                _onChildCallback -= callback;
                if (_onChildCallback == null && isActiveAndEnabled)
                    Register(false);
            }
        }
        protected abstract void Register(bool toggle);

        protected virtual void OnTransformChildrenChangedAdditional()
        { }

        protected override void OnEnable()
        {
            base.OnEnable();
            // With nobody subscribed there is no reason to watch the sources.
            if (_onChildCallback == null)
                return;
            Register(true);
            CallUpdateCallback();
        }

        private void OnTransformChildrenChanged()
        {
            CallUpdateCallback();
        }

        private void OnComponentsChange(Transform component)
        {
            CallUpdateCallback();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (_onChildCallback == null)
                return;
            Register(false);
            CallUpdateCallback();
        }

        /// <summary>
        /// Notifies external callbacks first, then the subclass hook.
        /// </summary>
        protected void CallUpdateCallback()
        {
            _onChildCallback?.Invoke(transform);
            OnTransformChildrenChangedAdditional();
        }
    }

    class OnTransformChildrenChangedComponent : AOnTransformChildrenChangedComponent
    {
        /// <summary>
        /// These are the watched instances. FillChildren collects every instance in the hierarchy,
        /// including inactive ones.
        /// </summary>
        [SerializeField, InlineButton(nameof(FillChildren))] private List<OnTransformChildrenChangedComponent> _components;

        protected override void Register(bool toggle)
        {
            foreach (var component in _components)
                component.RegisterUpdateCallback(this, OnComponentsChangeCallback, toggle);
        }

        private void FillChildren()
        {
            this.FillComponentsInChildren(true, _components);
            // Removes this component from the list, because the search includes its own GameObject
            // and it must not watch itself.
            _components.Remove(this);
        }
    }
}
