/*
 * Creates copies of a UI object as proxies and keeps two-way links between each proxy and the
 * source it came from. Bool targets report whether an object currently has proxies and whether it
 * is itself a proxy. Destroying either side unlinks it. A proxy removes itself from its source's
 * list, and a source destroys all of its proxies, recursively down their own proxies.
 */
using System.Collections.Generic;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.GUI
{
    public class TransformProxy : UIBehaviour
    {
        [SerializeField]
        private BoolTarget _useProxy;
        
        [SerializeField]
        private BoolTarget _isProxy;
        
        private List<TransformProxy> Children => _children ??= new List<TransformProxy>();
        private List<TransformProxy> _children;

        private TransformProxy _parent;


        public TransformProxy CreateChild(Transform parent = null)
        {
            // The copy keeps its world placement under the given parent and then has its transform
            // synchronized with the source.
            var child = Instantiate(this, parent, true);
            child.name = name + " (PROXY)";
            child.transform.SynchronizeTransformWith(transform);
            child._parent = this;
            Children.Add(child);
            UpdateProxy();
            // Both sides refresh their flags: the source now has a proxy, and the copy now has a
            // parent.
            child.UpdateProxy();
            return child;
        }

        public TransformProxy GetParent()
        {
            return _parent;
        }
        
        public IReadOnlyList<TransformProxy> GetChildren()
        {
            return Children;
        }

        public void ClearChildren()
        {
            if (_children.IsNullOrEmpty())
            {
                return;
            }

            // DestroyChild removes entries from _children, so the loop runs over the list that
            // Pool hands out instead of _children itself.
            using(_children.Pool(out List<TransformProxy> list))
            {
                foreach (var child in list)
                {
                    DestroyChild(child);
                }
            }
        }
        
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            DestroyProxy();
        }

        private void UpdateProxy()
        {
            _useProxy.SafeSetValue(!_children.IsNullOrEmpty());
            _isProxy.SafeSetValue(_parent.IsNotNull());
        }
        
        private void DestroyChild(TransformProxy child)
        {
            if (_children.IsNullOrEmpty())
            {
                return;
            }
            
            // A failed removal means the child is already unlinked. That stops the back-and-forth
            // between DestroyChild and DestroyProxy: the child's own DestroyProxy calls back here
            // and returns.
            if (!_children.Remove(child))
            {
                return;
            }
            child.Safe()?.DestroyProxy();
            UpdateProxy();
        }

        private void DestroyProxy()
        {
            // The object unlinks from its parent before clearing its own proxies and destroying
            // its game object. OnDestroy may run this again, and by then both steps find nothing
            // left to do.
            _parent.Safe()?.DestroyChild(this);
            ClearChildren();
            this.SafeDestroyGO();
        }
    }
}
