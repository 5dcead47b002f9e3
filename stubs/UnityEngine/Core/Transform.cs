// Stand-in for UnityEngine.Transform (Unity's core module): hierarchy (parent, SetParent, children,
// sibling order, Find, root), local and world position/rotation/scale, matrices, point/direction/vector
// conversions and hasChanged. localPosition, localRotation and localScale are virtual and every other
// member goes through them (RectTransform overrides localPosition).
using System.Collections;
using System.Collections.Generic;
using StandIn;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;
        private bool _hasChanged = true;

        protected Transform()
        {
        }

        // ---- local values (the only storage) ----

        public virtual Vector3 localPosition
        {
            get => _localPosition;
            set
            {
                _localPosition = value;
                MarkChanged();
            }
        }

        public virtual Quaternion localRotation
        {
            get => _localRotation;
            set
            {
                _localRotation = value;
                MarkChanged();
            }
        }

        public virtual Vector3 localScale
        {
            get => _localScale;
            set
            {
                _localScale = value;
                MarkChanged();
            }
        }

        public bool hasChanged
        {
            get => _hasChanged;
            set => _hasChanged = value;
        }

        // The transform and every descendant moved in world space.
        protected void MarkChanged()
        {
            _hasChanged = true;
            foreach (var child in _children)
            {
                child.MarkChanged();
            }
        }

        // ---- world values ----

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        // The world scale read along the object's own axes (approximate under skew, as in Unity).
        public Vector3 lossyScale
        {
            get
            {
                if (_parent == null)
                {
                    return localScale;
                }
                var inverse = Quaternion.Inverse(rotation);
                return new Vector3(
                    (inverse * TransformVector(Vector3.right)).x,
                    (inverse * TransformVector(Vector3.up)).y,
                    (inverse * TransformVector(Vector3.forward)).z);
            }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return _parent == null ? local : _parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
        {
            this.localRotation = localRotation;
            this.localPosition = localPosition;
        }

        public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation)
        {
            position = this.position;
            rotation = this.rotation;
        }

        public void GetLocalPositionAndRotation(out Vector3 localPosition, out Quaternion localRotation)
        {
            localPosition = this.localPosition;
            localRotation = this.localRotation;
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);

        public void Translate(Vector3 translation, Transform relativeTo)
        {
            position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation;
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var delta = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var delta = Quaternion.AngleAxis(angle, axis);
            position = point + delta * (position - point);
            rotation = delta * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        // ---- conversions ----

        private static Vector3 Divide(Vector3 v, Vector3 scale)
        {
            return new Vector3(
                scale.x == 0f ? 0f : v.x / scale.x,
                scale.y == 0f ? 0f : v.y / scale.y,
                scale.z == 0f ? 0f : v.z / scale.z);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, position);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var inParent = _parent == null ? position : _parent.InverseTransformPoint(position);
            return Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));

        public Vector3 TransformVector(Vector3 vector)
        {
            var inParent = localRotation * Vector3.Scale(localScale, vector);
            return _parent == null ? inParent : _parent.TransformVector(inParent);
        }

        public Vector3 TransformVector(float x, float y, float z) => TransformVector(new Vector3(x, y, z));

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            var inParent = _parent == null ? vector : _parent.InverseTransformVector(vector);
            return Divide(Quaternion.Inverse(localRotation) * inParent, localScale);
        }

        public Vector3 InverseTransformVector(float x, float y, float z) => InverseTransformVector(new Vector3(x, y, z));

        // ---- hierarchy ----

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return _children[index];
        }

        internal Transform[] ChildrenSnapshot() => _children.ToArray();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (!IsAlive || parent == _parent)
            {
                return;
            }
            if ((object)parent != null && !parent.IsAlive)
            {
                parent = null;
                if (_parent == null)
                {
                    return;
                }
            }
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of the GameObject '" + name + "' to itself or one of its children.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            int sceneHandle = gameObject.scene.handle;
            var oldParent = _parent;

            SendToHierarchy("OnBeforeTransformParentChanged");
            if (oldParent != null)
            {
                oldParent._children.Remove(this);
            }
            else
            {
                SceneManager.RemoveRoot(gameObject);
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
            }
            else
            {
                SceneManager.AddRoot(gameObject, sceneHandle);
            }
            if (worldPositionStays)
            {
                rotation = worldRotation;
                localScale = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
                position = worldPosition;
            }
            MarkChanged();
            if (wasActive != gameObject.activeInHierarchy)
            {
                gameObject.RefreshHierarchy();
            }
            SendToHierarchy("OnTransformParentChanged");
            oldParent?.SendToComponents("OnTransformChildrenChanged");
            parent?.SendToComponents("OnTransformChildrenChanged");
        }

        // Sends a hierarchy message to the components of this (active) object.
        internal void SendToComponents(string message)
        {
            var go = gameObject;
            if (go == null || !go.IsAlive || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var component in new List<Component>(go.ComponentList))
            {
                if (component.IsAlive && component._awoken)
                {
                    Messages.Call(component, message);
                }
            }
        }

        private void SendToHierarchy(string message)
        {
            SendToComponents(message);
            foreach (var child in ChildrenSnapshot())
            {
                child.SendToHierarchy(message);
            }
        }

        public void DetachChildren()
        {
            foreach (var child in ChildrenSnapshot())
            {
                child.SetParent(null, true);
            }
        }

        public int GetSiblingIndex()
        {
            return _parent != null ? _parent._children.IndexOf(this) : SceneManager.GetRootIndex(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            if (_parent == null)
            {
                SceneManager.SetRootIndex(gameObject, index);
                return;
            }
            var siblings = _parent._children;
            int current = siblings.IndexOf(this);
            index = Mathf.Clamp(index, 0, siblings.Count - 1);
            if (current == index)
            {
                return;
            }
            siblings.RemoveAt(current);
            siblings.Insert(index, this);
            _parent.SendToComponents("OnTransformChildrenChanged");
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(_parent != null ? _parent._children.Count - 1 : int.MaxValue);

        // A path of child names separated by '/', relative to this transform.
        public Transform Find(string n)
        {
            // A null path gives null in this stub, unlike Unity, which throws an
            // ArgumentNullException.
            if (n == null)
            {
                return null;
            }
            var current = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                if (part == "..")
                {
                    current = current._parent;
                }
                else
                {
                    current = current._children.Find(c => c.gameObject.name == part);
                }
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public Transform FindChild(string n) => Find(n);

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t._parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Enumeration walks a copy of the child list taken when GetEnumerator is called, so
        /// children added, removed or reparented during the loop don't change what is visited,
        /// unlike Unity, whose enumerator reads GetChild by index as it advances.
        /// </summary>
        public IEnumerator GetEnumerator() => ChildrenSnapshot().GetEnumerator();

        // ---- stand-in internals ----

        // Takes the place of the Transform it replaces (adding a RectTransform).
        internal void TakeOver(Transform old)
        {
            _parent = old._parent;
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(old)] = this;
            }
            foreach (var child in old._children)
            {
                child._parent = this;
                _children.Add(child);
            }
            old._children.Clear();
            old._parent = null;
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            _hasChanged = true;
        }

        internal void DetachForDestroy()
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
                _parent = null;
            }
        }

        internal void DestroyTransform()
        {
            Host.Unregister(this);
            MarkDead();
        }

        internal override void DestroyNow()
        {
            // A Transform goes only with its GameObject.
            if (gameObject != null && gameObject.IsAlive)
            {
                gameObject.DestroyNow();
            }
            else
            {
                DestroyTransform();
            }
        }
    }
}
