// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity's core module): the link to the
// GameObject, component queries, messages and the Awake/OnEnable/OnDisable/OnDestroy lifecycle.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        // Set by GameObject.AddComponent while it constructs the component.
        [ThreadStatic]
        internal static GameObject s_pendingGameObject;

        private readonly GameObject _gameObject;
        internal bool _awoken;
        internal bool _enabledState;
        internal bool _started;

        /// <summary>
        /// A component created with new outside AddComponent gets no GameObject here, whereas Unity
        /// does not support creating components with new.
        /// </summary>
        public Component()
        {
            _gameObject = s_pendingGameObject;
            s_pendingGameObject = null;
        }

        internal override bool IsBornAlive => s_pendingGameObject != null;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject != null ? _gameObject.transform : null;

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        internal override string GetObjectName() => _gameObject != null ? _gameObject.name : base.GetObjectName();

        internal override void SetObjectName(string value)
        {
            if (_gameObject != null)
            {
                _gameObject.name = value;
            }
            else
            {
                base.SetObjectName(value);
            }
        }

        // Whether the component itself is switched on (Behaviour.enabled; always true for others).
        internal virtual bool EnabledFlag => true;

        // Brings the lifecycle in line with the hierarchy: Awake the first time the GameObject is active,
        // then OnEnable/OnDisable as active-and-enabled changes.
        internal void RefreshState()
        {
            if (!IsAlive || _gameObject == null)
            {
                return;
            }
            if (!_gameObject.activeInHierarchy)
            {
                if (this is MonoBehaviour behaviour)
                {
                    behaviour.StopAllCoroutines();
                }
                if (_enabledState)
                {
                    _enabledState = false;
                    Messages.Call(this, "OnDisable");
                }
                return;
            }
            if (!_awoken)
            {
                _awoken = true;
                Messages.Call(this, "Awake");
                if (!IsAlive || !_gameObject.activeInHierarchy || _enabledState)
                {
                    return;
                }
            }
            bool shouldBeEnabled = EnabledFlag;
            if (shouldBeEnabled != _enabledState)
            {
                _enabledState = shouldBeEnabled;
                Messages.Call(this, shouldBeEnabled ? "OnEnable" : "OnDisable");
            }
        }

        internal override void DestroyNow()
        {
            if (!IsAlive)
            {
                return;
            }
            if (this is MonoBehaviour behaviour)
            {
                behaviour.StopAllCoroutines();
            }
            if (_enabledState)
            {
                _enabledState = false;
                Messages.Call(this, "OnDisable");
            }
            if (_awoken)
            {
                Messages.Call(this, "OnDestroy");
            }
            _gameObject?.RemoveComponentEntry(this);
            Host.Unregister(this);
            MarkDead();
        }

        // ---- queries (forwarded to the GameObject) ----

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(string type) => _gameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public bool TryGetComponent(Type type, out Component component) => _gameObject.TryGetComponent(type, out component);

        public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);

        public void GetComponents(Type type, List<Component> results) => _gameObject.GetComponents(type, results);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => _gameObject.GetComponents(results);

        public Component GetComponentInChildren(Type t) => _gameObject.GetComponentInChildren(t);

        public Component GetComponentInChildren(Type t, bool includeInactive) => _gameObject.GetComponentInChildren(t, includeInactive);

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public Component[] GetComponentsInChildren(Type t) => _gameObject.GetComponentsInChildren(t);

        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => _gameObject.GetComponentsInChildren(t, includeInactive);

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(List<T> results) => _gameObject.GetComponentsInChildren(results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => _gameObject.GetComponentsInChildren(includeInactive, result);

        public Component GetComponentInParent(Type t) => _gameObject.GetComponentInParent(t);

        public Component GetComponentInParent(Type t, bool includeInactive) => _gameObject.GetComponentInParent(t, includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public T GetComponentInParent<T>(bool includeInactive) => _gameObject.GetComponentInParent<T>(includeInactive);

        public Component[] GetComponentsInParent(Type t) => _gameObject.GetComponentsInParent(t);

        public Component[] GetComponentsInParent(Type t, bool includeInactive) => _gameObject.GetComponentsInParent(t, includeInactive);

        public T[] GetComponentsInParent<T>() => _gameObject.GetComponentsInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive) => _gameObject.GetComponentsInParent<T>(includeInactive);

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => _gameObject.GetComponentsInParent(includeInactive, results);

        public int GetComponentIndex() => _gameObject.GetComponentIndex(this);

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        // ---- messages ----

        public void SendMessage(string methodName) => _gameObject.SendMessage(methodName);

        public void SendMessage(string methodName, object value) => _gameObject.SendMessage(methodName, value);

        public void SendMessage(string methodName, SendMessageOptions options) => _gameObject.SendMessage(methodName, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options) => _gameObject.SendMessage(methodName, value, options);

        public void SendMessageUpwards(string methodName) => _gameObject.SendMessageUpwards(methodName);

        public void SendMessageUpwards(string methodName, object value) => _gameObject.SendMessageUpwards(methodName, value);

        public void SendMessageUpwards(string methodName, SendMessageOptions options) => _gameObject.SendMessageUpwards(methodName, options);

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => _gameObject.SendMessageUpwards(methodName, value, options);

        public void BroadcastMessage(string methodName) => _gameObject.BroadcastMessage(methodName);

        public void BroadcastMessage(string methodName, object parameter) => _gameObject.BroadcastMessage(methodName, parameter);

        public void BroadcastMessage(string methodName, SendMessageOptions options) => _gameObject.BroadcastMessage(methodName, options);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => _gameObject.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                RefreshState();
            }
        }

        internal override bool EnabledFlag => _enabled;

        internal void SetEnabledRaw(bool value) => _enabled = value;

        public bool isActiveAndEnabled => IsAlive && _enabledState;
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
