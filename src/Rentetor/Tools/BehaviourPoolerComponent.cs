/*
 * Lets a ListSpawner use a serialized list of pooled behaviours as its items, giving either their
 * transforms or the behaviours themselves. The two-parameter variant binds a concrete serialized
 * pooler and can rebuild that list from the components under the pooler's root.
 */
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    ///     List spawner backed by a <see cref="BehaviourPooler{T}"/>
    /// </summary>
    public abstract class BehaviourPoolerComponent<T> : ListSpawner<T> where T : MonoBehaviour, IPoolable
    {
        [SerializeField] private List<T> _items;

        /// <summary>
        /// Abstract so that subclasses choose how the pooler is stored; the two-parameter class
        /// below serializes it directly.
        /// </summary>
        public abstract BehaviourPooler<T> Pooler { get; }

        public List<T> Items => _items;

        protected override void FillItemRoots(List<Transform> items)
        {
            foreach (var item in Items)
            {
                // Each item contributes its transform, in list order.
                items.Add(item.transform);
            }
        }

        protected override void FillItemRoots(List<T> items)
        {
            items.AddRange(Items);
        }
    }

    public abstract class BehaviourPoolerComponent<T, TPooler> : BehaviourPoolerComponent<T>
        where T : MonoBehaviour, IPoolable
        where TPooler : BehaviourPooler<T>
    {
        [SerializeField] private TPooler _pooler;

        public override BehaviourPooler<T> Pooler => _pooler;

        protected override void FillItemRoots(List<Transform> items)
        {
            foreach (var item in Items)
            {
                items.Add(item.transform);
            }
        }

        protected override void FillItemRoots(List<T> items)
        {
            items.AddRange(Items);
        }

        private void FillChildren()
        {
            // Leaves the list untouched when the pooler has no root, whether unset or destroyed.
            if (GameObjectExtension.IsNull(_pooler.Root)) return;

            // Collects every T under the pooler root, including the root itself and inactive
            // children depending on Unity's default for this overload.
            _pooler.Root.GetComponentsInChildren(Items);
            // Drops the entry on this component's own GameObject, which is collected when that
            // object lies under the root.
            Items.RemoveAll(item => item.gameObject == gameObject);
        }
    }
}
