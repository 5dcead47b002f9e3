// Stand-in for UnityEngine.GameObject (Unity's core module): components (AddComponent honouring
// [RequireComponent] and [DisallowMultipleComponent]), activation with OnEnable/OnDisable following the
// hierarchy, tag, layer, scene, Find and SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private Transform _transform;
        private bool _activeSelf = true;
        private string _tag = "Untagged";
        private int _layer;

        // Scene of a root object (children take their root's).
        internal int _sceneHandle;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        // Instantiate builds clones inactive, so that nothing wakes before the copy is complete.
        internal GameObject(string name, bool activeSelf)
        {
            _activeSelf = activeSelf;
            this.name = name;
            SceneManager.AddRoot(this, SceneManager.GetActiveScene().handle);
            AddComponent(typeof(Transform));
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components ?? Type.EmptyTypes)
            {
                AddComponent(type);
            }
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object reads as inactive here. In Unity, reading a property of a
                // destroyed GameObject throws MissingReferenceException.
                if (!_activeSelf || !IsAlive)
                {
                    return false;
                }
                var parent = _transform != null ? _transform.parent : null;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        [Obsolete("Use activeSelf/activeInHierarchy or SetActive")]
        public bool active
        {
            get => activeInHierarchy;
            set => SetActive(value);
        }

        public string tag
        {
            get => _tag;
            // This stub accepts any string and turns null or empty into "Untagged". Unity rejects
            // a tag that is not defined in the Tag Manager.
            set => _tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public int layer
        {
            get => _layer;
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                _layer = value;
            }
        }

        public bool isStatic { get; set; }

        public Scene scene
        {
            get
            {
                var root = _transform != null ? _transform.root : null;
                return new Scene(root != null ? root.gameObject._sceneHandle : _sceneHandle);
            }
        }

        /// <summary>
        /// This is a plain string comparison, so an undefined tag just returns false. Unity reports
        /// an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => _tag == tag;

        public void SetActive(bool value)
        {
            // Calling this on a destroyed object does nothing here. Unity throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (_activeSelf == value || !IsAlive)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                RefreshHierarchy();
            }
        }

        // Re-applies activation to every component of this object and its children.
        internal void RefreshHierarchy()
        {
            foreach (var component in _components.ToArray())
            {
                component.RefreshState();
            }
            if (_transform == null)
            {
                return;
            }
            foreach (var child in _transform.ChildrenSnapshot())
            {
                if (child.gameObject._activeSelf)
                {
                    child.gameObject.RefreshHierarchy();
                }
            }
        }

        // ---- components ----

        internal IReadOnlyList<Component> ComponentList => _components;

        internal void RemoveComponentEntry(Component component) => _components.Remove(component);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            // A destroyed object gives null here, with nothing logged. Unity throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (!IsAlive)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return AddTransform(componentType);
            }
            var owner = FindDisallowMultipleOwner(componentType);
            if (owner != null && GetComponent(owner) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            var component = CreateComponent(componentType);
            _components.Add(component);
            Host.Register(component);
            component.RefreshState();
            return component;
        }

        // Adds a component as a copy will: no [RequireComponent] or [DisallowMultipleComponent] checks.
        internal Component AddComponentForClone(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return AddTransform(componentType);
            }
            var component = CreateComponent(componentType);
            _components.Add(component);
            Host.Register(component);
            component.RefreshState();
            return component;
        }

        internal void SetActiveSelfRaw(bool value) => _activeSelf = value;

        private Component CreateComponent(Type componentType)
        {
            var previous = Component.s_pendingGameObject;
            Component.s_pendingGameObject = this;
            try
            {
                var component = (Component)Activator.CreateInstance(componentType, true);
                SerializedFields.FillDefaults(component);
                return component;
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                Component.s_pendingGameObject = previous;
            }
        }

        private static Type FindDisallowMultipleOwner(Type type)
        {
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t.IsDefined(typeof(DisallowMultipleComponent), false))
                {
                    return t;
                }
            }
            return null;
        }

        // Adding a Transform subclass (RectTransform) replaces the Transform, keeping parent, children and
        // local values.
        private Component AddTransform(Type transformType)
        {
            if (_transform != null && transformType.IsInstanceOfType(_transform))
            {
                return _transform;
            }
            var replacement = (Transform)CreateComponent(transformType);
            var old = _transform;
            _transform = replacement;
            if (old == null)
            {
                _components.Insert(0, replacement);
            }
            else
            {
                _components[_components.IndexOf(old)] = replacement;
                replacement.TakeOver(old);
                Host.Unregister(old);
                old.MarkDead();
            }
            Host.Register(replacement);
            replacement.RefreshState();
            return replacement;
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in _components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(string type)
        {
            return _components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        public Component[] GetComponents(Type type) => _components.Where(type.IsInstanceOfType).ToArray();

        public void GetComponents(Type type, List<Component> results)
        {
            results.Clear();
            results.AddRange(_components.Where(type.IsInstanceOfType));
        }

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(_components.OfType<T>());
        }

        public int GetComponentCount() => _components.Count;

        public Component GetComponentAtIndex(int index) => _components[index];

        public T GetComponentAtIndex<T>(int index) where T : Component => (T)_components[index];

        public int GetComponentIndex(Component component) => _components.IndexOf(component);

        // Depth-first, this object first; inactive objects are skipped unless includeInactive.
        private IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (var child in _transform.ChildrenSnapshot())
            {
                foreach (var go in child.gameObject.SelfAndDescendants(includeInactive))
                {
                    yield return go;
                }
            }
        }

        private IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    yield return t.gameObject;
                }
            }
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in SelfAndDescendants(includeInactive))
            {
                if (go.TryGetComponent(out T found))
                {
                    return found;
                }
            }
            return default;
        }

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(go => go.GetComponents(type)).ToArray();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(go => go._components.OfType<T>()).ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            return SelfAndAncestors(includeInactive).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            foreach (var go in SelfAndAncestors(includeInactive))
            {
                if (go.TryGetComponent(out T found))
                {
                    return found;
                }
            }
            return default;
        }

        public Component[] GetComponentsInParent(Type type) => GetComponentsInParent(type, false);

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            return SelfAndAncestors(includeInactive).SelectMany(go => go.GetComponents(type)).ToArray();
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return SelfAndAncestors(includeInactive).SelectMany(go => go._components.OfType<T>()).ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInParent<T>(includeInactive));
        }

        // ---- destruction ----

        internal override void DestroyNow()
        {
            if (!IsAlive)
            {
                return;
            }
            var parent = _transform != null ? _transform.parent : null;
            // OnDisable for the whole hierarchy first, then children and components go.
            if (activeInHierarchy)
            {
                _activeSelf = false;
                RefreshHierarchy();
            }
            if (_transform != null)
            {
                foreach (var child in _transform.ChildrenSnapshot())
                {
                    child.gameObject.DestroyNow();
                }
            }
            for (int i = _components.Count - 1; i >= 0; i--)
            {
                if (i < _components.Count && !(_components[i] is Transform))
                {
                    _components[i].DestroyNow();
                }
            }
            if (_transform != null)
            {
                _transform.DetachForDestroy();
                _transform.DestroyTransform();
            }
            SceneManager.RemoveRoot(this);
            MarkDead();
            if (parent != null && parent.gameObject.IsAlive && parent.gameObject.activeInHierarchy)
            {
                parent.SendToComponents("OnTransformChildrenChanged");
            }
        }

        // ---- finding ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string trimmed = name.TrimStart('/');
            foreach (var root in SceneManager.AllRootObjects())
            {
                if (!root.activeInHierarchy)
                {
                    continue;
                }
                if (name.Contains("/"))
                {
                    string first = trimmed.Split('/')[0];
                    if (root.name == first)
                    {
                        if (trimmed == first)
                        {
                            return root;
                        }
                        var found = root.transform.Find(trimmed.Substring(first.Length + 1));
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                    if (name.StartsWith("/"))
                    {
                        continue;
                    }
                    foreach (var go in root.SelfAndDescendants(false))
                    {
                        var found = go.transform.Find(trimmed);
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                    continue;
                }
                var match = root.SelfAndDescendants(false).FirstOrDefault(go => go.name == name);
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Any tag is searched here, and an unknown one gives an empty array. Unity throws a
            // UnityException for a tag that is not defined in the Tag Manager.
            return SceneManager.AllRootObjects().SelectMany(root => root.SelfAndDescendants(false)).Where(go => go._tag == tag).ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Deliver(new[] { this }, methodName, value, options);
        }

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            Deliver(SelfAndAncestors(false).ToList(), methodName, value, options);
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            Deliver(SelfAndDescendants(false).ToList(), methodName, parameter, options);
        }

        // Messages reach every MonoBehaviour (disabled ones too) of the active objects given.
        private void Deliver(IEnumerable<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var go in targets)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var component in go._components.ToArray())
                {
                    if (component is MonoBehaviour && component.IsAlive)
                    {
                        received |= value == null ? Messages.Call(component, methodName) : Messages.Call(component, methodName, value);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
