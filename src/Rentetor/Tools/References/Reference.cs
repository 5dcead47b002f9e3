/*
 * Base for reference assets that stores change callbacks and calls them when a subclass reports a
 * change through InvokeOnChanged. Each callback is kept with a snapshot of its listener: the
 * object, whether it was null when registered, and its name. From that snapshot, callbacks whose
 * listener has since been destroyed are dropped instead of called.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

// ReSharper disable once CheckNamespace
namespace Rentetor.Tools.References
{
    public abstract class Reference : RentetorScriptableObject, IUpdateableObject<Action>
    {
        [System.Serializable]
        public struct SListener
        {
            public Action      action;
            public bool        isNull;
            public UnityEngine.Object  obj;
            public string name;

            /// <summary>
            /// The name is read now because it is needed for the error log after the object may
            /// have been destroyed.
            /// </summary>
            public SListener(UnityEngine.Object o, Action a)
            {
                this.action = a;
                this.isNull = o.IsNull();
                this.obj = o;
                name = isNull ? null : o.name;
            }
        }
        [NonSerialized] private List<UnityEngine.Object> _listenersList;
        private                 HashSet<UnityEngine.Object> _listeners;
        private                 HashSet<UnityEngine.Object> Listeners => _listeners ??= new();
        private                 Dictionary<Action, SListener>  _onUpdateAction;
        protected               Dictionary<Action, SListener>  OnUpdateAction => _onUpdateAction ??= new ();

        public abstract bool HasValue { get; }

        /// <summary>
        /// Keyed by callback, so registering the same delegate again replaces its entry and it
        /// still runs once per change. Listeners holds each object once, so unregistering any one
        /// callback removes that listener from the set.
        /// </summary>
        public void Register(UnityEngine.Object listener, Action callback, bool listen)
        {
            if(listen)
            {
                OnUpdateAction[callback] = new(listener, callback);
                if(listener.IsNotNull()) Listeners.Add(listener);
            }
            else
            {
                OnUpdateAction.SafeRemove(callback);
                if(listener.IsNotNull()) Listeners.Remove(listener);
            }
        }

        protected virtual void InvokeOnChanged()
        {
            // Loops over the list from Pool rather than over the dictionary, because this loop
            // removes dictionary entries.
            if (OnUpdateAction.IsNullOrEmpty()) return;
            using (OnUpdateAction.Pool(out List<KeyValuePair<Action, SListener>> list))
            {
                foreach (var pair in list)
                {
                    // Only a change in null state counts. A listener alive when registered but
                    // destroyed since is removed and logged. Callbacks registered with no listener
                    // stay null and keep running.
                    var isNullChanged = pair.Value.isNull != pair.Value.obj.IsNull();
                    if (isNullChanged) 
                    { 
                        OnUpdateAction.SafeRemove(pair.Key);
                        Debug.LogError(name + " unexpected null listener: "+pair.Value.name,this);
                        continue;
                    }
                    pair.Key?.Invoke();
                }
            }
        }

        public abstract void Reset();

        private void ShowListeners()
        {
            _listenersList ??= new(100);
            _listenersList.Clear();
            _listenersList.AddRange(Listeners);

        }

        void IUpdateableObject<Action>.RegisterUpdateCallback(UnityEngine.Object listener, Action callback,
                                                        bool       toggle) => Register(listener, callback, toggle);

        void IUpdateable<Action>.RegisterUpdateCallback(Action callback, bool toggle) => Register(null, callback, toggle);
    }
}
