/*
 * Pools MonoBehaviour copies of a serialized prefab by filling in the hooks of Pooler<T>.
 * InstantiateElement clones the prefab under _root. PrepareElement moves an element back under
 * _root if needed, optionally activates its GameObject, and records it in the used list.
 * ResetElement takes it out of that list and parks it. The parking order is: under _storageRoot
 * first, then under a shared hidden root that survives scene loads, and otherwise optionally
 * deactivated in place. Each of the first two branches returns early, so deactivation only runs
 * when neither reparenting happened.
 */
using System.Collections.Generic;
using Rentetor.Attributes.Drawers;
using Sirenix.Utilities;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    ///     Pooler of <see cref="MonoBehaviour"/> instantiated from a prefab
    /// </summary>
    [System.Serializable]
    [DrawChildProperty("_prefab", true)]
    public class BehaviourPooler<T> : Pooler<T> where T : MonoBehaviour, IPoolable
    {
        /// <summary>
        /// Static fields of a generic class exist once per constructed type, so every pooler of the
        /// same T shares this root.
        /// </summary>
        private static Transform _dontDestroyRoot;

        [SerializeField] private T _prefab;
        [SerializeField] protected Transform _root;
        [SerializeField] protected Transform _storageRoot;
        [SerializeField] private bool _disableGameobject;
        [SerializeField] private bool _dontDestroyOnLoad;

        private List<T> _usedList;

        private static Transform DontDestroyRoot
        {
            get
            {
                // Reuses the existing root while it is still alive by Unity's null rules; a
                // destroyed root is recreated below.
                if (GameObjectExtension.IsNotNull(_dontDestroyRoot)) return _dontDestroyRoot;

                // The root is named after the pooler type and kept across scene loads. It is
                // deactivated so that parked children are hidden without changing their own active
                // flags.
                var storage = new GameObject(typeof(BehaviourPooler<T>).Name + " Storage");
                Object.DontDestroyOnLoad(storage);
                storage.SafeSetActive(false);
                return _dontDestroyRoot = storage.transform;
            }
        }

        /// <summary>
        /// Created on first use with room for 1000 entries, so pools that never hand out elements
        /// allocate no list.
        /// </summary>
        private List<T> UsedList => _usedList ??= new List<T>(1000);

        public T Prefab => _prefab;

        public Transform Root => _root;

        public BehaviourPooler(int initialCount) : base(initialCount)
        {
        }

        public T GetUsed(int i)
        {
            // Reads the field rather than the lazy property, so calling this does not create the
            // list.
            return _usedList.SafeGet(i);
        }

        public override void Clear()
        {
            base.Clear();
            // After the base pool is cleared, every child of both roots is removed as well,
            // including objects the pool did not create.
            _storageRoot.ClearChildren();
            _root.ClearChildren();
        }

        protected override T InstantiateElement()
        {
            var element = Object.Instantiate(_prefab, _root);
            // Appends the pool's TotalCount to the clone's name so instances can be told apart in
            // the hierarchy.
            element.name = $"{element.name} {TotalCount}";
            element.transform.ResetLocal();
            return element;
        }

        protected override void ResetElement(T element)
        {
            base.ResetElement(element);
            // The null-conditional is needed because the list only exists once an element has been
            // prepared.
            _usedList?.Remove(element);

            // Reparents only when the element is not already under the storage root, and resets
            // the local transform so the next use starts from identity.
            if (_storageRoot != null && element.transform.parent != _storageRoot)
            {
                element.transform.SetParent(_storageRoot);
                element.transform.ResetLocal();
                return;
            }

            if (_dontDestroyOnLoad)
            {
                element.transform.SetParent(DontDestroyRoot);
                element.transform.ResetLocal();
                return;
            }

            if (_disableGameobject)
            {
                element.SafeSetGameobjectActive(false);
            }
        }

        protected override void PrepareElement(T element)
        {
            if (element.transform.parent != _root)
            {
                element.transform.SetParent(_root);
                element.transform.ResetLocal();
            }

            if (_disableGameobject)
            {
                element.SafeSetGameobjectActive(true);
            }

            // The element is recorded as used before the base class finishes preparing it.
            UsedList.Add(element);
            base.PrepareElement(element);
        }

        protected override bool IsNull(T element)
        {
            // Uses Unity's null check, so elements whose objects were destroyed count as null even
            // though the C# reference is set.
            return element.SafeIsUnityNull();
        }
    }
}
