/*
 * Serializable base for a handle that stores an asset's string id plus a loaded instance. Setting
 * a different id drops the instance, equality and hash code use only the id, and GetId defaults to
 * the object's name.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.ResourceHandling
{
    [System.Serializable]
    public abstract class Handle<T> where T : UnityEngine.Object
    {
        [SerializeField] private string _id;
        public string Id { get => _id; }
        protected T _prefab;
        public T LoadedPrefab { get => _prefab; }
        public void SetId(string id)
        {
            if (id != _id) Clear();
            _id = id;
        }

        public virtual void Clear() => _prefab = null;

        public override bool Equals(object obj) => obj is Handle<T> concrete ? concrete?._id == _id : base.Equals(obj);
        public override int GetHashCode() => _id.GetHashCode();

        protected virtual string GetId(T item) => item?.name;
    }
}
